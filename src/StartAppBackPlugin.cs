using UnityEngine;

public class StartAppBackPlugin : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartApp.StartAppWrapper.loadAd ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// Quits only when StartApp does not handle the back press itself.
			if(!StartApp.StartAppWrapper.onBackPressed(name))
				exit ();
		}
	}

	void exit ()
	{
		Application.Quit ();
	}
}
