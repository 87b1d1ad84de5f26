/*
 * Tracks which decoration is equipped for each of the four decoration types and shows it in the
 * scene. The choice is stored in UserData under "SelectedObject_" plus the type name. Refresh
 * hides every child of the type's scene group and re-enables only the child named by the store
 * template for the stored key, and it plays change particles unless asked to show the change
 * immediately. On first use, LoadOnce grants one default of each type and equips it.
 */
using UnityEngine;

// 小屋装饰管理器
public class DecorationSetting : Singleton<DecorationSetting> {

    /// <summary>
    /// The type is matched by key prefix; for example, "PR_Lamp:1003" gives Lamp, and a key with no
    /// known prefix gives unknown.
    /// </summary>
    public DecorationType ToType( string keyname ) {
        DecorationType dt = DecorationType.unknown;
        if( keyname.StartsWith("PR_Bosk") ) {
            dt = DecorationType.Bosk;
        }
        else if( keyname.StartsWith("PR_Fountain") ) {
            dt = DecorationType.Fountain;
        }
        else if( keyname.StartsWith("PR_Lamp") ) {
            dt = DecorationType.Lamp;
        }
        else if( keyname.StartsWith("PR_Rail") ) {
            dt = DecorationType.Rail;
        }
        return dt;
    }

    // 装备装饰物
    public void SetDecoration( DecorationType dt, string keyname, bool showRightNow = false ) {
        // The key is saved before Refresh, because Refresh reads it back through GetDecoration.
        Singleton<UserData>.Instance.SetValue( "SelectedObject_" + dt.ToString(), keyname );
        Refresh( dt, showRightNow );
    }

    // 获取装饰物
    public string GetDecoration( DecorationType dt ) {
        return (string)Singleton<UserData>.Instance.GetValue( "SelectedObject_" + dt.ToString(), string.Empty );
    }

    // 场景时间系统就绪后会调它一次
    public void Refresh() {
        Refresh( DecorationType.Bosk, true );
        Refresh( DecorationType.Fountain, true );
        Refresh( DecorationType.Rail, true );
        Refresh( DecorationType.Lamp, true );
    }

    public void Refresh(DecorationType dt, bool showRightNow = false ) {
        string groupName = string.Empty;
        // Any type other than Lamp, Fountain or Rail, including unknown, uses the PR_Bosk group.
        if (dt == DecorationType.Lamp) {
            groupName = "PR_Lamp";
        }
        else if (dt == DecorationType.Fountain) {
            groupName = "PR_Fountain";
        }
        else if (dt == DecorationType.Rail) {
            groupName = "PR_Rail";
        }
        else {
            groupName = "PR_Bosk";
        }

        GameObject obj = GameObject.Find( groupName);
        
        if (obj != null){
            Transform trans = obj.transform;
            // Every child is hidden first, so at most one decoration of the type stays visible.
            for (int i=0; i<trans.childCount; i++) {
                trans.GetChild(i).gameObject.SetActive(false);
            }
            
            // With no stored key, the whole group stays hidden.
            if (GetDecoration(dt) != string.Empty ) {
                obj = WJUtils.FindGameObjectByName(obj, StoreTemplate.Tem(GetDecoration(dt)).UnlockDecortion);
                if (obj != null) {
                    obj.SetActive(true);
                }
            }
                
            // Effects play only for changes that are not meant to show immediately, so the startup
            // refresh and LoadOnce stay silent.
            if (!showRightNow) {
                AddEffect( dt );
            }
        }
    }
    
    // 装饰上美化小屋，第一使用会
    public void LoadOnce() {
        if( (bool)Singleton<UserData>.Instance.GetValue( "DecorationSetting::LoadOnce", true ) ) {
            // The flag is cleared before the defaults are granted, so this block runs only on the
            // first call.
            Singleton<UserData>.Instance.SetValue( "DecorationSetting::LoadOnce", false );

            Common.OwnedItem( "PR_Bosk:1002" );
            Common.OwnedItem( "PR_Fountain:1002" );
            Common.OwnedItem( "PR_Lamp:1003" );
            Common.OwnedItem( "PR_Rail:1001" );
            
            SetDecoration( DecorationType.Bosk, "PR_Bosk:1002", true );
            SetDecoration( DecorationType.Fountain, "PR_Fountain:1002", true );
            SetDecoration( DecorationType.Lamp, "PR_Lamp:1003", true );
            SetDecoration( DecorationType.Rail, "PR_Rail:1001", true );
        }
    }

    protected void AddEffect( DecorationType dt ) {
        // An object must exist at Art/DecorationEffects/ plus the type name; each of its children
        // gets a change particle system and a star emitter with EmitTime 1.
        GameObject decorationEffects = GameObject.Find("Art/DecorationEffects/" + dt.ToString());
        for( int i=0; i<decorationEffects.transform.childCount; i++ ) {
            AutoDestructParticleSystem.Generate( decorationEffects.transform.GetChild(i).gameObject, "Particles/BuldingChange/" + dt.ToString(), true );
            
            ParticleControl pc = ParticleControl.Generate( decorationEffects.transform.GetChild(i).gameObject, Vector3.zero,  "bulid_star");
            pc.EmitTime = 1f;
        }
    }
}
