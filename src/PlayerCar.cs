/*
 * Drives the player's car along four directions while the game runs and the start countdown has
 * ended. Key, joystick or swipe requests ask GameManager's canTurn methods for a target
 * coordinate; a nonzero answer starts a lerp of position and rotation over several frames with the
 * body stopped, and newVelocity is applied when it finishes. Nitro and smoke are limited counters
 * used from UI buttons or Tab and Space, and Update times them out. Collisions and triggers play
 * sounds and animations, and police or train collisions end the game.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PlayerCar : MonoBehaviour {

	public VirtualJoystick joystick;
	/// <summary>
	/// Update resets it to half the speed before each straight frame, 6 at speed 12, or a third, 4,
	/// for a reversal, so a turn from step 0 to 1 lasts about 1/6 s or 1/4 s.
	/// </summary>
	float turnSpeed = 5f;
	/// <summary>
	/// Lerp parameter of a turn; a value above 1, 2 here, means no turn is running.
	/// </summary>
	float step = 2;
	/// <summary>
	/// Speed that Update restores when nitro runs out; SetSpd sets both speeds.
	/// </summary>
	float VELOCIDAD_AUTO_PLAYER_INICIAL = 12f;
	float VELOCIDAD_AUTO_PLAYER = 12f;
	float OFFSET_GIRO = 1.5f;

	GameManager GameManagerInstance;
	Rigidbody rb;
	Vector3 startPosicion, endPosicion;
	Quaternion startRotation, endRotation;
	Vector3 newVelocity;
	Direccion direccion;

	Vector3 JoystickVector = Vector3.zero;

	public AudioClip[] audioClip;

	public Button btnNitro;
	public Text txtNitro;
	private ParticleSystem particlesNitro;
	float TIEMPO_NITRO = 1.0f;
	public int cantidadNitros = 3;

	public Button btnSmoke;
	public Text txtSmoke;
	public ParticleSystem particlesSmoke;
	float TIEMPO_SMOKE = 1.0f;
	public int cantidadSmoke = 3;

	public int indexTriggersParticles;

	private float tiempoNitro;
	private float tiempoSmoke;

	// Use this for initialization
	void Awake () {

		indexTriggersParticles = 0;

		// Each named object must exist when Awake runs, otherwise Find returns null and the
		// following GetComponent call throws.
		GameObject go = GameObject.Find ("GameManager");
		GameManagerInstance = go.GetComponent<GameManager> ();

		go = GameObject.Find ("ExhaustNitroPlayer");
		particlesNitro = go.GetComponent<ParticleSystem> ();

		go = GameObject.Find ("ExhaustHumoPlayer");
		particlesSmoke = go.GetComponent<ParticleSystem> ();


		GameObject goNitro = GameObject.Find ("ButtonNitro");
		GameObject goTextNitro = GameObject.Find ("TextNitro");

		GameObject goSmoke = GameObject.Find ("ButtonSmoke");
		GameObject goTextSmoke = GameObject.Find ("TextSmoke");

		btnNitro = goNitro.GetComponent<Button> ();
		txtNitro = goTextNitro.GetComponent<Text> ();

		btnSmoke = goSmoke.GetComponent<Button> ();
		txtSmoke = goTextSmoke.GetComponent<Text> ();

		btnNitro.onClick.AddListener (NitroOnClick);
		btnSmoke.onClick.AddListener (SmokeOnClick);


	}

	public void UpdateNitroTextAndButton()
	{
		txtNitro.text = string.Format("{0}", cantidadNitros);
		txtSmoke.text = string.Format("{0}", cantidadSmoke);

		// At zero the button stops taking clicks; the handlers check the counter again for
		// keyboard use.
		if (cantidadNitros == 0) {
			btnNitro.interactable = false;
		} else {
			btnNitro.interactable = true;
		}

		if (cantidadSmoke == 0) {
			btnSmoke.interactable = false;
		} else {
			btnSmoke.interactable = true;
		}

	}

	void SmokeOnClick()
	{
		// Smoke particles stop in Update once tiempoSmoke has dropped to zero, one second later.
		if ( !GameManagerInstance.GameOver && cantidadSmoke > 0 )
		{
			cantidadSmoke--;
			particlesSmoke.Play ();
			tiempoSmoke = TIEMPO_SMOKE;
			UpdateNitroTextAndButton ();

			// Restarts clip 6 six times, 0.1 s apart.
			StartCoroutine(PlaySoundSmokeCoroutine());
		}
	}

	IEnumerator PlaySoundSmokeCoroutine() {
		for (int i = 0; i < 6; i++) {
			PlaySound (6);
			yield return new WaitForSeconds(0.1f);
		}
	}

	void NitroOnClick()
	{
		if (!GameManagerInstance.GameOver && cantidadNitros > 0)
		{
			cantidadNitros--;
			particlesNitro.Play ();
			// Nitro scales the target speed, the current velocity and the velocity a turn ends with
			// by 1.5, so 12 becomes 18 until the timer runs out and Update resets it.
			VELOCIDAD_AUTO_PLAYER = VELOCIDAD_AUTO_PLAYER * 1.5f;
			// Each press resets the timer and multiplies again, so 12 becomes 18 and then 27;
			// Update restores 12 only after the last press expires.
			tiempoNitro = TIEMPO_NITRO;
			rb.velocity = rb.velocity * 1.5f;
			newVelocity = newVelocity * 1.5f;
			UpdateNitroTextAndButton();

			PlaySound (7);
		}
	}





	// Use this for initialization
	void Start () {
		
		// Restart relies on GameManagerInstance, which Awake has set before Start runs.
		Restart();


	}

	/// <summary>
	/// Defers the initial forward velocity to the first frame in which Update lets the car drive.
	/// </summary>
	bool restart;

	public void Restart()
	{

		// Counters set here replace the inspector values, giving 5 smokes and 2 nitros.
		restart = true;

		cantidadSmoke = 5;
		cantidadNitros = 2;
		tiempoNitro = 0f;
		tiempoSmoke = 0f;
		rb = GetComponent<Rigidbody> ();
		// Facing +z matches Direccion.Arriba and the +z start velocity; position is not reset.
		transform.rotation = Quaternion.Euler (0, 0, 0);
		step = 2;
		direccion = Direccion.Arriba;

		UpdateNitroTextAndButton ();

		if( GameManagerInstance.currentLevel != 0 )
			PlaySound (4);
	}


	void SetSpd(int spd)
	{
		VELOCIDAD_AUTO_PLAYER = spd;
		VELOCIDAD_AUTO_PLAYER_INICIAL = spd;
	}
	
	private Vector3 GetJoystickValues()
	{
		Vector3 direction = Vector3.zero;

		if(GameManagerInstance.controlType == ControlType.Joystick )
		{
			direction.x = joystick.Horizontal();
			direction.y = joystick.Vertical();
			
			// Forzar que el joystick se maneje en 4 direcciones puras
			if( Mathf.Abs( direction.x ) > Mathf.Abs( direction.y ) )
				direction.y = 0;
			else
				direction.x = 0;
			
			if( direction.magnitude > 1 )
				direction.Normalize();
		}
		
		return direction;
	}

	// Update is called once per frame
	void Update () {
		if( !GameManagerInstance.GameOver && GameManagerInstance.currentLevel > 0 && GameManagerInstance.TimerToStart <= 0)
		{	

			if (restart) 
			{
				restart = false;
				rb.velocity = new Vector3 (0, 0, VELOCIDAD_AUTO_PLAYER);
			}
			
			if (Input.GetKeyUp (KeyCode.Space)) {

				SmokeOnClick();
				
			}

			if (Input.GetKeyUp (KeyCode.Tab)) {
				
				NitroOnClick();
			}

			tiempoNitro -= Time.deltaTime;

			// The inequality makes the reset run once; normalizing keeps the direction, e.g.
			// velocity 18 along -x becomes 12 along -x.
			if( tiempoNitro <= 0 && VELOCIDAD_AUTO_PLAYER != VELOCIDAD_AUTO_PLAYER_INICIAL )
			{
				VELOCIDAD_AUTO_PLAYER = VELOCIDAD_AUTO_PLAYER_INICIAL;
				rb.velocity = rb.velocity.normalized * VELOCIDAD_AUTO_PLAYER;
				newVelocity = newVelocity.normalized * VELOCIDAD_AUTO_PLAYER;
				particlesNitro.Stop();
				
			}

			tiempoSmoke -= Time.deltaTime;
			
			if( tiempoSmoke <= 0  )
			{
				particlesSmoke.Stop();
				
			}


			if( GameManagerInstance.OilAmmount <= 0)
			{
				GameOver();
			}
			JoystickVector = GetJoystickValues();

			Vector3 position = transform.position;
			// Only this copy is raised by 10; it is what canTurn and posicionPlayer receive, not
			// the transform.
			position.y += 10;
			if( step <= 1 )//comienza giro
			{
				// At turnSpeed 6 and 60 frames per second step grows by 0.1 per frame, about 10
				// frames per turn.
				step += turnSpeed * Time.deltaTime;
				transform.position = Vector3.Lerp(startPosicion,endPosicion,step);
				transform.rotation = Quaternion.Lerp(startRotation,endRotation,step);
				
				if( ( 1 - step) < 0.01f )
				{
					// Near 1 the turn snaps to its end, applies the stored velocity and clears
					// roll; step 2 leaves turn mode.
					step = 2.0f;
					rb.velocity = newVelocity;
					transform.position = endPosicion;
					transform.rotation = Quaternion.Euler(endRotation.eulerAngles.x,endRotation.eulerAngles.y,0);
				}
				
			}else
			{
				turnSpeed = VELOCIDAD_AUTO_PLAYER / 2;
				if( Input.GetKeyDown(KeyCode.UpArrow) || JoystickVector.y > 0 || GameManagerInstance.swipeDirection == SwipeDirection.Up) {
					if(direccion != Direccion.Arriba)
					{
						// Writing swipeDirection keeps the request set in GameManager, so it is
						// retried each frame while it stays set, until canTurnUp returns a nonzero
						// coordinate.
						GameManagerInstance.swipeDirection = SwipeDirection.Up;
						float zPos = GameManagerInstance.canTurnUp(position); //zPos al que debe mirar
						
						// Zero from canTurnUp means no turn here; nothing changes.
						if(zPos != 0)
						{
							if(direccion == Direccion.Abajo )
								turnSpeed = VELOCIDAD_AUTO_PLAYER / 3;
							startPosicion = transform.position;
							startRotation = transform.rotation;
							endRotation = Quaternion.Euler(0,0,0);
							// The returned value becomes the new x while z advances by
							// OFFSET_GIRO: from (4.2, y, 10) with result 5 the turn ends at (5, y,
							// 11.5).
							endPosicion = new Vector3(zPos, startPosicion.y, startPosicion.z + OFFSET_GIRO);
							// The body stays still during the turn so physics does not fight the
							// lerp.
							rb.velocity = new Vector3(0,0,0);
							newVelocity = new Vector3(0, 0,  VELOCIDAD_AUTO_PLAYER);
							step = 0;
							direccion = Direccion.Arriba;
						}
					}
				}
				
				// The four checks are not exclusive, so if two directions succeed in one frame the
				// later one's targets replace the earlier turn.
				if( Input.GetKeyDown(KeyCode.DownArrow) || JoystickVector.y < 0 || GameManagerInstance.swipeDirection == SwipeDirection.Down ) {
					if(direccion != Direccion.Abajo  )
					{
						GameManagerInstance.swipeDirection = SwipeDirection.Down;
						float zPos = GameManagerInstance.canTurnDown(position); //zPos al que debe mirar
						
						if(zPos != 0)
						{
							
							if(direccion == Direccion.Arriba )
								turnSpeed = VELOCIDAD_AUTO_PLAYER / 3;
							startPosicion = transform.position;
							startRotation = transform.rotation;
							endRotation = Quaternion.Euler(0,180,0);
							endPosicion = new Vector3(zPos, startPosicion.y, startPosicion.z - OFFSET_GIRO);
							rb.velocity = new Vector3(0,0,0);
							newVelocity = new Vector3(0, 0,  -VELOCIDAD_AUTO_PLAYER);
							step = 0;
							direccion = Direccion.Abajo;
						}
						
					}
				}
				
				
				
				if( Input.GetKeyDown(KeyCode.LeftArrow) || JoystickVector.x < 0 || GameManagerInstance.swipeDirection == SwipeDirection.Left) {
					if(direccion != Direccion.Izquierda )
					{
						GameManagerInstance.swipeDirection = SwipeDirection.Left;
						float xPos = GameManagerInstance.canTurnLeft(position); //xPos al que debe mirar
						
						if(xPos != 0)
						{
							
							if(direccion == Direccion.Derecha )
								turnSpeed = VELOCIDAD_AUTO_PLAYER / 3;
							startPosicion = transform.position;
							startRotation = transform.rotation;
							endRotation = Quaternion.Euler(0,-90,0);
							// Left turns move x back by OFFSET_GIRO and take z from canTurnLeft.
							endPosicion = new Vector3((startPosicion.x - OFFSET_GIRO), startPosicion.y, xPos);
							rb.velocity = new Vector3(0,0,0);
							newVelocity = new Vector3(-VELOCIDAD_AUTO_PLAYER, 0, 0);
							step = 0;
							direccion = Direccion.Izquierda;
						}
						
					}
				}
				
				if( Input.GetKeyDown(KeyCode.RightArrow) || JoystickVector.x > 0 || GameManagerInstance.swipeDirection == SwipeDirection.Right) {
					if(direccion != Direccion.Derecha  )
					{
						GameManagerInstance.swipeDirection = SwipeDirection.Right;
						float xPos = GameManagerInstance.canTurnRight(position); //xPos al que debe mirar
						
						if(xPos != 0)
						{
							
							if(direccion == Direccion.Izquierda )
								turnSpeed = VELOCIDAD_AUTO_PLAYER / 3;
							startPosicion = transform.position;
							startRotation = transform.rotation;
							endRotation = Quaternion.Euler(0,90,0);
							endPosicion = new Vector3((startPosicion.x + OFFSET_GIRO), startPosicion.y, xPos);
							rb.velocity = new Vector3(0,0,0);
							newVelocity = new Vector3(VELOCIDAD_AUTO_PLAYER, 0, 0);
							step = 0;
							direccion = Direccion.Derecha;
						}
						
					}
				}
			}
			
			GameManagerInstance.posicionPlayer = position;
		}
		else
			rb.velocity = new Vector3 (0, 0, 0);
	}
	
	void OnCollisionEnter(Collision col){

		// Obstacles are recognised by substrings of their object names.
		if( col.gameObject.name.Contains("police_mds") )
		{
			PlaySound(3);
			PlaySound(2);
			GameOver();
		}
		
		if( col.gameObject.name.Contains("tren") )
		{
			PlaySound(3);
			GameOver();
		}
	}

	void OnTriggerEnter(Collider other) {
		
		if( other.gameObject.name.Contains("flag_mark") ){
		
			PlaySound(0);
			// Each pickup needs a child with an Animator; the coin child also gets setCoin with
			// the trigger object.
			Transform t = other.gameObject.transform.GetChild(0);
			t.GetComponent<Animator>().Play("animation_balloon_disapear");
		}
	
		if( other.gameObject.name.Contains("surtidor") ) {
			
			PlaySound(0);
			Transform t = other.gameObject.transform.GetChild(0);
			t.GetComponent<Animator>().Play("animation_fuel_disappear");
			
		}
		
		if( other.gameObject.name.Contains("nitro") ) {
			
			PlaySound(0);
			Transform t = other.gameObject.transform.GetChild(0);
			t.GetComponent<Animator>().Play("animacion_nitro_disappear");
			
		}
		
		
		if( other.gameObject.name.Contains("coin") ) {
			
			PlaySound(5);
			Transform t = other.gameObject.transform.GetChild(0);
			t.GetComponent<Animator>().Play("animacion_coin_disappear");
			t.SendMessage("setCoin",other.gameObject);
		}
		
	}

	private void PlaySound(int clip)
	{
		// Only soundsState 1 plays; clip must be a valid index into audioClip.
		if (GameManagerInstance.soundsState == 1)
		{
			GetComponent<AudioSource>().clip = audioClip[clip];
			GetComponent<AudioSource>().Play();
		}
	}

	void GameOver()
	{
		particlesNitro.Stop ();
		particlesSmoke.Stop ();
		
		// Reports a lost game, stops the car and turns it 25 degrees about y.
		GameManagerInstance.FinishGame(false);
		rb.velocity = new Vector3 (0, 0, 0);
		transform.Rotate (Vector3.up * 25);
	}
	
}
