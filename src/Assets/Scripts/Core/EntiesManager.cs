/*
 * Builds and pools Player objects. Create loads the prefab from the Christmas or normal animal
 * template, instantiates it with an Entity component, and pairs it with a new GameObject carrying
 * the Player subtype T under Art/Character. Each created player stays in mPlayers, and inactive
 * ones form a pool that GetFreeOrRndCreate reactivates before creating new players. Pause and
 * Resume set IsPause on every listed player.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntiesManager
{
    protected const string mEntityGameObjectName = "Character";

    /// <summary>
    /// Every player created here, active or not; this class never removes entries.
    /// </summary>
    protected List<Player> mPlayers;

    public EntiesManager()
    {
        mPlayers = new List<Player>();
    }

    public T Create<T>(EntityType type, PBase pbase) where T : Player
    {
        Object obj = Resources.Load(
            Common.IsChristmasDay() ? AnimalChirstmasTemplate.Tem( type.ToString() ).Prefab :
                AnimalTemplate.Tem( type.ToString() ).Prefab );
        GameObject goE = Object.Instantiate(obj) as GameObject;
        Entity e = goE.AddComponent<Entity>();

        GameObject goP = new GameObject();
        goP.name = typeof(T).ToString();
        T p = goP.AddComponent<T>();
        p.MainEntity = e;

        mPlayers.Add(p);
        p.Pbase = pbase;
        p.StayTime = Common.IsChristmasDay() ?
                AnimalChirstmasTemplate.Tem( type.ToString() ).StayTime :
                AnimalTemplate.Tem( type.ToString() ).StayTime;
        p.Type = type;
        p.RefreshDress();

        // When Art/Character is missing it is created under the GameObject named Art, which must
        // exist, or the transform access on a null Find result throws.
        GameObject entityRoot = GameObject.Find(string.Format("Art/{0}", mEntityGameObjectName));
        if (entityRoot == null)
        {
            entityRoot = new GameObject();
            entityRoot.name = mEntityGameObjectName;
            entityRoot.transform.parent = GameObject.Find("Art").transform;
        }
        goP.transform.parent = entityRoot.transform;
        goP.transform.localPosition = Vector3.zero;
        goP.transform.localScale = Vector3.one;
        p.gameObject.SetActive(true);

        return p;
    }
    public T RndCreateInBuffer<T>(PBase pbase) where T : Player 
    {            
        // Integer Range(0, 7) excludes 7, so the type is enum value 0 through 6; the new player
        // starts inactive so the pool can hand it out later.
        T p = Create<T>(( EntityType ) Random.Range(0, 7), pbase);
        p.gameObject.SetActive(false);
        return p;
    }
    public T GetFreeOrRndCreate<T>(PBase pbase) where T : Player
    {
        T p = null;
        for (int i = 0; i < mPlayers.Count; i++)
        {
            // Matches the exact runtime type, so a subclass of T is not reused; a reused player
            // keeps its original Type and gets only fresh Pbase and StayTime.
            if (mPlayers[i].GetType() == typeof(T) && !mPlayers[i].gameObject.activeSelf)
            {
                p = mPlayers[i] as T;
                p.Pbase = pbase;
                p.StayTime = Common.IsChristmasDay() ?
                    AnimalChirstmasTemplate.Tem( p.Type.ToString() ).StayTime :
                    AnimalTemplate.Tem( p.Type.ToString() ).StayTime;
                p.gameObject.SetActive(true);
                break;
            }
        }
        if ( p == null )
        {
            p = Create<T>(( EntityType ) Random.Range(0, 7), pbase);
        }
        return p;
    }

    public List<Player> GetPlayers()
    {
        return mPlayers;
    }

    public void Pause()
    {
        for (int i = 0; i < mPlayers.Count; i++)
        {
            mPlayers[i].IsPause = true;
        }
    }

    public void Resume()
    {
        for (int i = 0; i < mPlayers.Count; i++)
        {
            mPlayers[i].IsPause = false;
        }
    }
}
