/*
 * Turns a single tap on Android or iPhone, or a left click in the Mac or Windows editor, into a
 * menu action when a ray from the menu camera hits this object first. The level value selects
 * which message goes to GameManager and which sound plays; positive values start that level. After
 * any action the Animator plays the exit animation, and EndButtonRotation or
 * EndButtonStartAnimation switch it off again.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour {


	public GameManager GameManager;
	public Camera menuCamera;
	public int level = 1;

	// Use this for initialization
	void Start () {
		var go = GameObject.Find("GameManager");
		GameManager = go.GetComponent<GameManager>();

		// menuCamera is only looked up by name when nothing was assigned in the inspector.
		if(menuCamera == null)
		{
			go = GameObject.Find("MenuCamera");
			menuCamera = go.GetComponent<Camera>();
		}
	}

	// Update is called once per frame
	void Update () {

		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			// Exactly one touch is accepted and only in its Began phase, so a held finger fires
			// once.
			if(Input.touchCount > 0 && Input.touchCount < 2){
	
				if (Input.GetTouch(0).phase == TouchPhase.Began) {
					checkTouch(Input.GetTouch(0).position);
				}
			}
	
	
		}else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor){
			if(Input.GetMouseButtonDown(0)){
				checkTouch(Input.mousePosition);
			}
	
		}
	}

	void checkTouch(Vector3 pos){

		// Buttons of a menu whose camera is disabled ignore input.
		if(!menuCamera.enabled)
			return;

		RaycastHit hit;
		Ray ray = menuCamera.ScreenPointToRay(pos);
		
		if ( Physics.Raycast(ray, out hit) ) {
			// Raycast reports the nearest collider, so a button covered by another collider does
			// not respond.
			if(hit.collider.gameObject == gameObject)
			{
				// Zero and negative values are command codes; any other value, e.g. 3, is passed
				// to FadeOutAndStartGame. -3 sends nothing but still plays the exit animation.
				if(level == -6)
				{
					GameManager.SendMessage("SelectCar");
					GameManager.PlaySound(0);
				}else if(level == -5){
					GameManager.SendMessage("ChangeToMenu");
					GameManager.PlaySound(1);
				}else if(level == -4){
					GameManager.SendMessage("Config");
					GameManager.PlaySound(0);
				}else if (level == -3){
				}else if (level == -2){
					//Siguiente Nivel
					GameManager.SendMessage("NextLevel");
					GameManager.PlaySound(0);
				}else if (level == -1){
					//Reintentar Nivel
					GameManager.SendMessage("Retry");
					GameManager.PlaySound(0);
				}else if (level == 0){
					//Volver al menu
					GameManager.SendMessage("Menu");
					GameManager.PlaySound(1);
				}else
				{
					GameManager.SendMessage("FadeOutAndStartGame",level);
					GameManager.PlaySound(0);
				}

				
				transform.GetComponent<Animator>().Play("ButtonExitAnimation");
				// Enabled after Play because the end callbacks leave the Animator disabled.
				transform.GetComponent<Animator>().enabled = true;
				
			} 
		}
	}

	private void SetLevel(int num){

		level = num;

	}

	public void ResetAnim(){
		// Every code except -3 replays the start animation.
		if(level != -3)
		{
			transform.GetComponent<Animator>().Play("animation_button_start");
			transform.GetComponent<Animator>().enabled = true;
		}
	}

	public void EndButtonRotation(int i){
		transform.GetComponent<Animator>().enabled = false;
	}

	public void EndButtonStartAnimation(int i) {
		transform.GetComponent<Animator>().enabled = false;
	}


}
