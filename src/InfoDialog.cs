/*
 * Pops up an info panel under the scene's "UI Root" object and handles its buttons. ShowDialog
 * instantiates the prefab. The new instance's Start calls Show, which scale-animates the "Content"
 * child in. Hide animates it out and destroys the whole dialog from the animation callback.
 */
using UnityEngine;
using Holoville.HOTween;

public class InfoDialog : MonoBehaviour 
{
	static public void ShowDialog()
	{
		GameObject ui = GameObject.Find ("UI Root");
		ui.AddChild(Resources.Load ("UI/Base/Prefabs/InfoDialog") as GameObject);
	}

	void Start()
	{
		Show ();
	}

	// Show
	public void Show()
	{
		GameObject content = transform.Find ("Content").gameObject;
		WJAction.ActionShowDialog(content,WJAction.DialogAnimationType.Scale,null);

		Common.PlaySoundEffect ("general:003");
	}

	// Hide
	public void Hide()
	{
		Common.PlaySoundEffect ("general:004");
		GameObject content = transform.Find ("Content").gameObject;
		WJAction.ActionHideDialog(content,WJAction.DialogAnimationType.Scale,
		                          delegate (GameObject go){
			Destroy(gameObject);
		});
	}

	public void OnButtonClick()
	{
		// Buttons are told apart by the GameObject name of the clicked NGUI button, so renaming a
		// button in the prefab disconnects it from its branch.
		string buttonname = UIButton.current.name;

		if(buttonname == "ButtonClose")
		{
			Hide();
		}
		else if(buttonname == "ButtonFacebook")
		{
			Common.PlaySoundEffect ("general:001");
			WJUtils.OpenURL("http://studio.example/t+wxhp");
		}
		else if(buttonname == "ButtonEmail")
		{
			Common.PlaySoundEffect ("general:001");
			// The single argument holds the recipient and the subject separated by '|', with the
			// running app's version name appended to the subject.
			WJUtils.SendEMail("contact@studio.example|反馈 美食嘉年华!(Android) V" + WJUtils.GetThisAppVerName());
		}
		else if(buttonname == "ButtonRate")
		{
			Common.PlaySoundEffect ("general:001");
			WJUtils.PromptForRating (string.Empty, "If you like this game please rate it to keep free updates coming. Thanks!", "https://play.google.com/store/apps/details?id=com.example.petfoodcarnival",false);
		}
	}
}
