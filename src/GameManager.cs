/*
 * Runs a Unity driving game: the main menu, car selection and purchase, level loading and the
 * per-frame gameplay rules, with progress, coins, owned cars and settings kept in PlayerPrefs.
 * Start calls LoadUserData and then StartMenu, which lays out the level buttons and builds level 0
 * behind the menu; a level button reaches StartLevel through FadeOutAndStartGame and StartGame.
 * StartLevel reads a text map into Map and firstline, then BuildBuildings places multi-cell pieces
 * and blanks their cells before BuildStreets turns the remaining characters into road tiles, cars,
 * checkpoints and pickups. Each road tile is named "row,col", so the raycasts in canTurn* and
 * GetStreetInfoCurrentPosicion can map a hit tile back to its Map cell and its neighbours. Update
 * applies the countdown, win check, trains, fuel and minimap only while currentLevel is above 0,
 * and FinishGame ends a level once.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Touch state for swipe control: swiping turns on at the first frame the touch moves, and
	/// lastPosition is the point every later displacement in that gesture is measured from.
	/// </summary>
	bool swiping;
	Vector2 lastPosition;
	/// <summary>
	/// Set to Up when a level starts, to Down once the game is over, and to the dominant swipe axis
	/// by touch input in Update.
	/// </summary>
	public SwipeDirection swipeDirection;

	/// <summary>
	/// Grid of map rows, each 1200 characters wide. Row 0 and the last filled row are all spaces,
	/// so neighbour reads one row above or below a map row stay in range. BuildBuildings and
	/// BuildStreets write into it, and GetStreetInfoByName reads it afterwards.
	/// </summary>
	char[][] Map; 
	/// <summary>
	/// Count of filled rows in Map, including both padding rows; the build loops stop here instead
	/// of at the 800-row capacity.
	/// </summary>
	int CantidadLineas;

	/// <summary>
	/// Fuel as a percentage of the bar. StartLevel resets it to 100, and each move onto a different
	/// road tile subtracts 100 / OilMax: with OilMax 200 that is 0.5 per tile, so 200 tile changes
	/// empty the tank.
	/// </summary>
	public float OilAmmount = 100.0f;
	public float OilMax = 200.0f;

	public Canvas canvas;

	public Transform canvasFadePrefab;

	public Transform GameObjectCityParent;
	public Transform Terrain;
	public Transform panelMiniMap;
	public Transform playerMiniMap;
	public Transform policiaMiniMap;
	public Transform checkPointMiniMap;

	public Transform simpleRoad;
	public Transform crossRoad;
	public Transform intersectionRoad;
	public Transform cornerRoad;

	public Transform railRoad01;
	public Transform railRoad02;
	public Transform trenPrefab01;
	public Transform trenPrefab02;

	public Transform policeCar;
	public Transform playerCar;
	public Transform colectivo;
	public Transform checkPointBallon;
	public Transform surtidor;
	public Transform streetLight;
	public Transform nitro;

	/// <summary>
	/// Tags[i] is the character run that BuildBuildings looks for in the map and Builds[i] is the
	/// piece it places there; Builds[0] also serves as the single-cell filler for tags that are
	/// listed in Buildings.
	/// </summary>
	public Transform[] Builds;
	public string[] Tags;
	public string[] Buildings;

	public Vector3 posicionPlayer;

	/// <summary>
	/// policias, policiasMiniMap and timePoliciaLento are index-aligned, because BuildStreets
	/// appends to all three for each 'P' cell; index i in each list refers to the same police car.
	/// </summary>
	List<Transform> policias;
	List<Transform> policiasMiniMap;
	List<float> timePoliciaLento;
	List<Transform> checkPoints;
	List<Transform> checkPointsMiniMap;

	public bool GameOver = false;
	public bool WinGame = false;
	public bool FailGame = false;
	public float TimerToStart;
	/// <summary>
	/// World bounds of every non-space map cell. World x is stored in the x fields and world z in
	/// the y fields; GetPosMiniMap scales positions with these bounds.
	/// </summary>
	Rect mapDim;
	/// <summary>
	/// Tile under the player on the previous gameplay frame; a change in its Id from one frame to
	/// the next is what uses up fuel.
	/// </summary>
	StreetInfo oldStreet;

	//Oil
	public RectTransform OilRect;
	public Image OilImage;
	/// <summary>
	/// Width in UI units of a full fuel bar, set by StartLevel; the drawn width is OilRectFull *
	/// OilAmmount / 100.
	/// </summary>
	float OilRectFull;

	//Game UI
	public GameObject ControlsInGame;
	public GameObject ControlsEndGame;
	public GameObject ButtonsEndGame;
	public GameObject ControlsWinGame;
	public GameObject ButtonsWinGame;

	//Menu UI
	public GameObject ControlsMenu;
	public GameObject ControlsConfig;
	public GameObject ButtonsMenu;
	public GameObject ControlsSelectCar;

	//Cameras
	public Camera MenuCamera;
	public Camera CarCamera;
	public Camera SelectCarCamera;

	public Transform LevelParent;
	public GameObject LevelButton;
	/// <summary>
	/// Level-select buttons created by StartMenu; StartGame destroys them and sets the list to
	/// null.
	/// </summary>
	List<GameObject> btnNiveles;
	public Material[] ButtonsMat;
	public int currentLevel;
	public int startLevel;

	Text textTimer;

	/// <summary>
	/// Highest level the player can start, kept at 1 or more; Update raises it when the highest
	/// reached level is won.
	/// </summary>
	int maxUnlockLevel;

	public int musicState;
	public int soundsState;
	public int controlType;

	PlayerCar PlayerCarInstance;

	Transform tren01 = null;
	Transform tren02 = null;
	Vector3 posIniTren01;
	Vector3 posFinTren01;
	Vector3 posIniTren02;
	Vector3 posFinTren02;
	bool hayTrenes = false;

	public Image Joystick;
	public Image Swipe;
	public Image MusicON;
	public Image MusicOFF;
	public Image SoundsON;
	public Image SoundsOFF;
	public GameObject MusicManager;

	public AudioClip[] audioClip;

	/// <summary>
	/// Header line of the current map file, a ';'-separated list of key=value fields that
	/// SetLevelVars parses after the map is built.
	/// </summary>
	String firstline;

	/// <summary>
	/// CarSelected is the car being browsed on the selection screen, while currentCar is the one
	/// equipped on the player; CarChange stays true while the SetCar coroutine slides the carousel,
	/// and NextCar and PrevCar do nothing during that time.
	/// </summary>
	public int CarSelected;
	public Transform CarMenu3d;
	public bool CarChange;
	public GameObject CarBody;
	public Text CarPrice;

	/// <summary>
	/// Owned car indices joined by '|', for example "0|3", saved under "unlockCarStr";
	/// ParseUnlockCarsStr turns it into CarsUnlocked.
	/// </summary>
	public string UnlockCarStr;
	public List<int> CarsUnlocked;
	public GameObject ButtonBuy;

	List<GameObject> ObjectsCars;
	public GameObject[] Cars;
	/// <summary>
	/// Cars, CarPrices and CarsColliders are parallel arrays indexed by car number.
	/// </summary>
	public int[] CarPrices;
	public Vector3[] CarsColliders;

	public GameObject Coin;
	/// <summary>
	/// CountCoins is the saved total. GameCoinsCount counts coins gathered in the current level;
	/// StartLevel zeroes it, and FinishGame adds it to the total only on a win.
	/// </summary>
	public int CountCoins;
	public int GameCoinsCount;
	public Text CoinText;
	public Text CoinText2;
	public GameObject CarMarker;
	public int currentCar;
	public GameObject PanelCantBuy;
	public GameObject CoinIcon;
	public GameObject ClearPopup;

	/// <summary>
	/// Stays 0 until the player picks a control mode on the first-run panel; while it is 0,
	/// LoadUserData overwrites the loaded settings with defaults.
	/// </summary>
	public int firstTime = 0;
	public GameObject DayLight;
	public GameObject SelectModeFirst;

	/// <summary>
	/// Layout side of the in-game controls: SetRight stores 0 and SetLeft stores 1, and
	/// SetOrientation applies the value.
	/// </summary>
	public int Orientation = 0;
	public Image OrientLeft;
	public Image OrientRight;
	public RectTransform JoyRect;
	public RectTransform IndicatorsRect;

	/// <summary>
	/// Saves the choice and applies it; the explicit Save writes the key to storage straight away.
	/// </summary>
	public void SetLeft()
	{
		PlayerPrefs.SetInt( "orientation", 1 );
		Orientation = 1;
		SetOrientation();
		PlayerPrefs.Save();
	}

	public void SetRight()
	{
		PlayerPrefs.SetInt( "orientation", 0 );
		Orientation = 0;
		SetOrientation();
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// With Orientation 0 the joystick rect is docked to the parent's left edge and the indicators
	/// to the right edge, and the OrientRight button is highlighted; any other value mirrors this.
	/// The button that is not selected is drawn at half alpha.
	/// </summary>
	public void SetOrientation()
	{
		if( Orientation == 0 )
		{
			OrientLeft.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
			OrientRight.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			JoyRect.anchoredPosition = new Vector3( 200f, 0f, 0f );
			// Re-anchors the rect to that edge with zero inset and keeps its current width.
			JoyRect.SetInsetAndSizeFromParentEdge( RectTransform.Edge.Left, 0, JoyRect.rect.width );
			IndicatorsRect.anchoredPosition = new Vector3( -120f, 258.5f, 0f );
			IndicatorsRect.SetInsetAndSizeFromParentEdge( RectTransform.Edge.Right, 0, IndicatorsRect.rect.width );
		}
		else
		{
			OrientRight.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
			OrientLeft.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			JoyRect.anchoredPosition = new Vector3( 0f, 0f, 0f );
			JoyRect.SetInsetAndSizeFromParentEdge( RectTransform.Edge.Right, 0, JoyRect.rect.width );
			IndicatorsRect.anchoredPosition = new Vector3( 120f, 258.5f, 0f );
			IndicatorsRect.SetInsetAndSizeFromParentEdge( RectTransform.Edge.Left, 0, IndicatorsRect.rect.width );
		}
	}

	public void CloseClearPopup()
	{
		ClearPopup.SetActive( false );
	}

	public void OpenClearPopup()
	{
		ClearPopup.SetActive( true );
	}

	public void ClosePanelCantBuy()
	{
		PanelCantBuy.SetActive( false );
	}

	/// <summary>
	/// Either equips or buys CarSelected. An owned car replaces CarBody with a fresh instance under
	/// the player car, resizes the player's BoxCollider and moves the marker. An unowned car opens
	/// the can't-buy panel if coins fall short; otherwise the price is deducted and saved, the
	/// index is appended to UnlockCarStr and parsed, and the method calls itself again to equip the
	/// car. Example: 150 coins and a price of 100 leave 50, and "0" becomes "0|2".
	/// </summary>
	public void BuyCurrentCar()
	{
		if( CarsUnlocked.Contains( CarSelected ) )
		{
			if( CarBody != null )
			{
				Destroy( CarBody );
			}

			CarBody = Instantiate( Cars[ CarSelected ], PlayerCarInstance.transform );

			BoxCollider col = PlayerCarInstance.GetComponent<BoxCollider>();
			col.size = CarsColliders[ CarSelected ];

			CarMarker.transform.position = ObjectsCars[ CarSelected ].transform.position;
			currentCar = CarSelected;

			// Only sets the key; it reaches storage at the next PlayerPrefs.Save, such as the one
			// in UpdateCoins or ChangeToMenu.
			PlayerPrefs.SetInt( "carSelected", currentCar );
		}
		else
		{
			if( CountCoins < CarPrices[ CarSelected ] )
			{
				PanelCantBuy.SetActive( true );
			}
			else
			{
				CountCoins -= CarPrices[ CarSelected ];

				PlayerPrefs.SetInt( "coinsCount", CountCoins );

				UnlockCarStr += "|" + CarSelected.ToString();
				PlayerPrefs.SetString( "unlockCarStr", UnlockCarStr );

				UpdateCoins();

				ParseUnlockCarsStr();

				SetCCar();

				// ParseUnlockCarsStr has just added CarSelected to CarsUnlocked, so this call
				// takes the owned branch and the recursion ends after one level.
				BuyCurrentCar();
			}
		}
	}

	/// <summary>
	/// Rebuilds the player's body from currentCar whether or not it is owned and resizes the
	/// collider to match.
	/// </summary>
	public void SetCurrentCar()
	{
		if( CarBody != null )
		{
			Destroy( CarBody );
		}

		CarBody = Instantiate( Cars[ currentCar ], PlayerCarInstance.transform );

		BoxCollider col = PlayerCarInstance.GetComponent<BoxCollider>();
		col.size = CarsColliders[ currentCar ];

		// ObjectsCars is still null until SelectCar first builds the carousel, which is the case
		// when LoadUserData runs from Start; the empty catch lets the marker move be skipped then.
		try
		{
			CarMarker.transform.position = ObjectsCars[ currentCar ].transform.position;
		}
		catch
		{
		}
	}

	/// <summary>
	/// Rebuilds CarsUnlocked from scratch. Convert.ToInt32 throws on a piece that is not a number,
	/// such as the empty string, so callers make sure UnlockCarStr is never empty first.
	/// </summary>
	public void ParseUnlockCarsStr()
	{
		CarsUnlocked.Clear();

		String[] split = UnlockCarStr.Split( '|' );

		foreach( string s in split )
		{
			CarsUnlocked.Add( Convert.ToInt32( s ) );
		}
	}

	/// <summary>
	/// Shows the total on both coin labels, then saves every pending PlayerPrefs change through
	/// SaveUserData.
	/// </summary>
	public void UpdateCoins()
	{
		CoinText.text = CountCoins.ToString();
		CoinText2.text = CountCoins.ToString();

		PlayerPrefs.SetInt( "coinsCount", CountCoins );

		SaveUserData();
	}

	/// <summary>
	/// Opens the car selection screen: it logs an analytics event, switches to the selection camera
	/// and rebuilds the carousel from scratch, destroying the models from any earlier visit.
	/// SetCurrentCar then places the marker over the equipped car, and SetCCar slides to
	/// CarSelected and shows its price.
	/// </summary>
	void SelectCar()
	{
		string eventName = "SelectCar";
		var parameters = new Dictionary<string, object>();
		parameters.Add( "platform", Application.platform );
		parameters.Add( "coins", CountCoins );
		parameters.Add( "level", 0 );

		Analytics.CustomEvent( eventName, parameters );

		ClosePanelCantBuy();

		SelectCarCamera.enabled = true;

		CarCamera.enabled = false;
		MenuCamera.enabled = false;

		if( ObjectsCars != null )
		{
			foreach( GameObject car in ObjectsCars )
			{
				Destroy( car );
			}
		}

		ObjectsCars = new List<GameObject>();

		for( int i = 0; i < Cars.Length; i++ )
		{
			GameObject go = Instantiate( Cars[ i ], CarMenu3d );
			// Car i sits 2 units further along x per index; SetCar moves CarMenu3d to -2 *
			// CarSelected, which brings the selected model to the carousel's origin.
			go.transform.Translate( new Vector3( i * 2.0f, 0f, 0f ) );
			go.transform.Rotate( new Vector3( 35f, 160f, -5f ) );

			ObjectsCars.Add( go );
		}

		SetCurrentCar();

		ControlsMenu.SetActive( false );
		ControlsSelectCar.SetActive( true );

		SetCCar();
	}

	/// <summary>
	/// Steps forward and stops at the last car; taps during a slide are ignored.
	/// </summary>
	void NextCar()
	{
		if( CarChange )
			return;

		if( CarSelected < Cars.Length - 1 )
			CarSelected++;

		SetCCar();
	}

	void PrevCar()
	{
		if( CarChange )
			return;

		if( CarSelected > 0 )
			CarSelected--;

		SetCCar();
	}

	/// <summary>
	/// Starts the slide and fills the price label. Owned cars show "SELECT" with the coin icon
	/// hidden, all others show their price with the icon.
	/// </summary>
	void SetCCar()
	{
		StartCoroutine( SetCar() );

		CoinIcon.SetActive( true );
		CarPrice.text = CarPrices[ CarSelected ].ToString();

		if( CarsUnlocked.Contains( CarSelected ) )
		{
			CarPrice.text = "SELECT";
			CoinIcon.SetActive( false );
		}
	}

	/// <summary>
	/// Slides CarMenu3d toward -2 * CarSelected on x. Each frame it adds diff * deltaTime * 2, and
	/// the loop runs for about 0.5 s, so the steps add up to roughly diff. Example: from car 0 to
	/// car 2, diff is -4 and each 60 fps step is about -0.133. The end point depends on the frame
	/// times and is not snapped.
	/// </summary>
	IEnumerator SetCar()
	{
		CarChange = true;
		float time = 0f;
		Vector3 accum = CarMenu3d.localPosition;
		Vector3 dest = new Vector3( -CarSelected * 2.0f, 0f, 0f );
		Vector3 diff = dest - accum;

		while( time <= 0.5f )
		{
			accum += diff * Time.deltaTime * 2.0f;
			CarMenu3d.localPosition = accum;
			time += Time.deltaTime;

			yield return null;
		}

		CarChange = false;

		yield return null;
	}

	/// <summary>
	/// Awake runs before Start, so PlayerCarInstance is set before LoadUserData calls
	/// SetCurrentCar; GameObject.Find only returns an active object named "car_mds".
	/// </summary>
	void Awake()
	{
		GameObject carInstance = GameObject.Find( "car_mds" );
		PlayerCarInstance = carInstance.GetComponent<PlayerCar>();
	}

	/// <summary>
	/// Loads saved data before logging the session so the event carries the stored coin count, then
	/// shows the menu.
	/// </summary>
	void Start()
	{
		ClearPopup.SetActive( false );

		LoadUserData();

		string eventName = "StartSession";
		var parameters = new Dictionary<string, object>();
		parameters.Add( "platform", Application.platform );
		parameters.Add( "coins", CountCoins );
		parameters.Add( "level", 0 );

		Analytics.CustomEvent( eventName, parameters );

		StartMenu();
	}

	/// <summary>
	/// Reads every saved setting; a missing int key reads as 0 and a missing string key as empty.
	/// On first run the values are replaced by defaults and the mode-choice panel is shown. The
	/// Enable/Disable and Modo methods called at the end write the values back to PlayerPrefs, and
	/// ChangeToMenu calls this again to re-apply the stored state.
	/// </summary>
	void LoadUserData()
	{
		firstTime = PlayerPrefs.GetInt( "firstTime" );
		maxUnlockLevel = PlayerPrefs.GetInt( "maxUnlockLevel" );
		musicState = PlayerPrefs.GetInt( "musicState" );
		soundsState = PlayerPrefs.GetInt( "soundsState" );
		controlType = PlayerPrefs.GetInt( "controlType" );
		currentCar = PlayerPrefs.GetInt( "carSelected" );
		CountCoins = PlayerPrefs.GetInt( "coinsCount" );
		UnlockCarStr = PlayerPrefs.GetString( "unlockCarStr" );
		Orientation = PlayerPrefs.GetInt( "orientation" );

		if( firstTime == 0 )
		{
			maxUnlockLevel = 1;
			musicState = 1;
			soundsState = 1;
			controlType = 0;
			currentCar = 0;
			CountCoins = 0;
			UnlockCarStr = "0";
			Orientation = 0;

			SelectModeFirst.SetActive( true );
		}

		SetOrientation();

		// Keeps ParseUnlockCarsStr from meeting an empty string and makes car 0 owned.
		if( UnlockCarStr == String.Empty )
			UnlockCarStr = "0";

		ParseUnlockCarsStr();
		SetCurrentCar();
		UpdateCoins();

		if( maxUnlockLevel == 0 )
		{
			maxUnlockLevel = 1;
		}

		if( musicState == 1 )
		{
			EnableMusic();
		}
		else
		{
			DisableMusic();
		}

		if( soundsState == 1 )
		{
			EnableSounds();
		}
		else
		{
			DisableSounds();
		}

		// Any stored value other than ControlType.Joystick falls back to swipe mode, which stores
		// 0.
		if( controlType == ControlType.Joystick )
		{
			ModoJoystick();
		}
		else
		{
			ModoSwipe();
		}
	}

	public void SaveUserData()
	{
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Records the setting without saving, updates the toggle highlight and tells MusicManager
	/// through SendMessage to turn sound on.
	/// </summary>
	void EnableMusic()
	{
		PlayerPrefs.SetInt( "musicState", 1 );
		MusicOFF.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
		MusicON.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

		MusicManager.SendMessage( "SoundON" );
	}

	void DisableMusic()
	{
		PlayerPrefs.SetInt( "musicState", 0 );
		MusicOFF.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		MusicON.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );

		MusicManager.SendMessage( "SoundOff" );
	}

	/// <summary>
	/// soundsState is the flag PlaySound checks before playing.
	/// </summary>
	void EnableSounds()
	{
		PlayerPrefs.SetInt( "soundsState", 1 );
		SoundsOFF.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
		SoundsON.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		soundsState = 1;
	}

	void DisableSounds()
	{
		PlayerPrefs.SetInt( "soundsState", 0 );
		SoundsOFF.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		SoundsON.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
		soundsState = 0;
	}

	/// <summary>
	/// Unlike the music and sound toggles, the control mode is saved at once.
	/// </summary>
	void ModoJoystick()
	{
		controlType = ControlType.Joystick;
		PlayerPrefs.SetInt( "controlType", controlType );
		PlayerPrefs.Save();

		Joystick.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		Swipe.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
	}

	void ModoSwipe()
	{
		controlType = 0;
		PlayerPrefs.SetInt( "controlType", controlType );
		PlayerPrefs.Save();

		Swipe.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		Joystick.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
	}

	/// <summary>
	/// Does what ModoJoystick does, then sets firstTime to 1 and saves it, so later calls to
	/// LoadUserData no longer apply the first-run defaults, and hides the first-run panel.
	/// </summary>
	void ModoJoystickFirst()
	{
		controlType = ControlType.Joystick;
		PlayerPrefs.SetInt( "controlType", controlType );
		PlayerPrefs.Save();

		Joystick.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		Swipe.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );

		firstTime = 1;
		PlayerPrefs.SetInt( "firstTime", 1 );
		PlayerPrefs.Save();

		SelectModeFirst.SetActive( false );
	}

	void ModoSwipeFirst()
	{
		controlType = 0;
		PlayerPrefs.SetInt( "controlType", controlType );
		PlayerPrefs.Save();

		Swipe.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		Joystick.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );

		firstTime = 1;
		PlayerPrefs.SetInt( "firstTime", 1 );
		PlayerPrefs.Save();

		SelectModeFirst.SetActive( false );
	}

	/// <summary>
	/// Resets progress to level 1 and rebuilds the ten level buttons so that only the first one is
	/// playable. ButtonsMenu is switched on while the buttons are created and hidden again at the
	/// end, along with the confirmation popup.
	/// </summary>
	void ClearProgress()
	{
		maxUnlockLevel = 1;
		PlayerPrefs.SetInt( "maxUnlockLevel", 1 );
		SaveUserData();

		foreach( GameObject obj in btnNiveles )
		{
			Destroy( obj );
		}
		ButtonsMenu.SetActive( true );

		// Ten buttons in two rows of five: local z runs from -4 in steps of 2, and the second row
		// sits 2 units lower. Example: i = 7 gives (-9.97, -2, 0).
		for( int i = 0; i < 10; i++ )
		{
			GameObject go = Instantiate( LevelButton, LevelParent );

			if( i < 5 )
			{
				go.transform.localPosition = new Vector3( -9.97f, - 0f, - 4f + 2f * i );
			}
			else
			{
				go.transform.localPosition = new Vector3( -9.97f, - 2f, - 4f + 2f * ( i - 5 ) );
			}

			go.transform.localRotation = new Quaternion( 0f, Mathf.PI, 0f, 0f );
			go.transform.Rotate( new Vector3( 0f, 0f, -6.406f ) );

			// A locked button receives SetLevel -3; an unlocked one receives its 1-based level
			// number and ButtonsMat[i].
			if( i + 1 > maxUnlockLevel )
			{
				go.SendMessage( "SetLevel", -3 );
			}
			else
			{
				go.SendMessage( "SetLevel", i + 1 );
				MeshRenderer m = go.GetComponent<MeshRenderer>();
				m.material = ButtonsMat[ i ];
			}

			btnNiveles.Add( go );
		}

		ButtonsMenu.SetActive( false );
		ClearPopup.SetActive( false );
	}

	/// <summary>
	/// Builds the level-select buttons, shows only the menu UI under the menu camera, and loads
	/// level 0 as the scene behind the menu.
	/// </summary>
	void StartMenu()
	{
		ButtonsMenu.SetActive( true );
		btnNiveles = new List<GameObject>();

		for( int i = 0; i < 10; i++ )
		{
			GameObject go = Instantiate( LevelButton, LevelParent );

			if( i < 5 )
			{
				go.transform.localPosition = new Vector3( -9.97f, - 0f, - 4f + 2f * i );
			}
			else
			{
				go.transform.localPosition = new Vector3( -9.97f, - 2f, - 4f + 2f * ( i - 5 ) );
			}

			go.transform.localRotation = new Quaternion( 0f, Mathf.PI, 0f, 0f );
			go.transform.Rotate( new Vector3( 0f, 0f, -6.406f ) );

			// Button i = 9 gets ButtonsMat[9] while locked and ButtonsMat[10] once unlocked; every
			// other unlocked button uses ButtonsMat[i].
			if( i + 1 > maxUnlockLevel )
			{
				go.SendMessage( "SetLevel", -3 );

				if( i == 9 )
				{
					MeshRenderer m2 = go.GetComponent<MeshRenderer>(); 
					m2.material = ButtonsMat[ 9 ];
				}
			}
			else
			{
				go.SendMessage( "SetLevel", i + 1 );
				MeshRenderer m1 = go.GetComponent<MeshRenderer>();
				m1.material = ButtonsMat[ i ];

				if( i == 9 )
				{
					m1.material = ButtonsMat[ 10 ];
				}
			}

			btnNiveles.Add( go );
		}

		ControlsConfig.SetActive( false );
		ControlsInGame.SetActive( false );
		ControlsEndGame.SetActive( false );
		ButtonsEndGame.SetActive( false );
		ButtonsWinGame.SetActive( false );
		ControlsWinGame.SetActive( false );
		ControlsSelectCar.SetActive( false );
		ControlsMenu.SetActive( true );

		MenuCamera.enabled = true;
		CarCamera.enabled = false;
		SelectCarCamera.enabled = false;

		// StartLevel moves the player again when the map has an 'L' cell.
		playerCar.position = Vector3.zero;
		MenuCamera.transform.position = new Vector3( 1035.42f, 12.138f, 813.757f );

		// With currentLevel 0, Update skips all gameplay, so this level only serves as scenery.
		StartLevel( 0 );
	}

	/// <summary>
	/// Destroys the level buttons, switches from the menu UI and camera to the in-game ones, and
	/// loads the chosen level.
	/// </summary>
	void StartGame( int level )
	{
		foreach( GameObject obj in btnNiveles )
		{
			Destroy( obj );
		}
		btnNiveles = null;

		ControlsConfig.SetActive( false );
		ButtonsEndGame.SetActive( false );
		ControlsEndGame.SetActive( false );
		ButtonsWinGame.SetActive( false );
		ControlsSelectCar.SetActive( false );
		ControlsWinGame.SetActive( false );
		ControlsMenu.SetActive( false );
		ControlsInGame.SetActive( true );

		MenuCamera.enabled = false;
		CarCamera.enabled = true;
		SelectCarCamera.enabled = false;

		MenuCamera.transform.position = new Vector3( 0f, - 100f, 0f );

		StartLevel( level );
	}

	/// <summary>
	/// Destroys the minimap markers and every child of GameObjectCityParent, which holds the tiles,
	/// cars, pickups and trains of the last level. Destroy takes effect at the end of the frame, so
	/// the old objects still exist while the next level is built.
	/// </summary>
	void CleanLevel()
	{
		if( policiasMiniMap != null )
		{
			foreach( Transform t in policiasMiniMap )
			{
				Destroy( t.gameObject );
			}
		}
		policiasMiniMap = null;

		if( checkPointsMiniMap != null )
		{
			foreach( Transform t in checkPointsMiniMap )
			{
				Destroy( t.gameObject );
			}
		}
		checkPointsMiniMap = null;

		// Buildings, street lights, cars, coins and trains are all parented here, so this one loop
		// clears them.
		foreach( Transform t in GameObjectCityParent )
		{
			Destroy( t.gameObject );
		}
	}

	/// <summary>
	/// Resets all per-level state and builds the level: it logs an analytics event, clears the old
	/// level, sets the terrain height, resets the timer, fuel, flags and lists, and loads map file
	/// "nivel&lt;level&gt;". Then it readies the joystick background, builds buildings before
	/// streets, applies the header values and sends Restart to the player car.
	/// </summary>
	void StartLevel( int level )
	{
		string eventName = "StartLevel";
		var parameters = new Dictionary<string, object>();
		parameters .Add( "platform", Application.platform );
		parameters .Add( "coins", CountCoins );
		parameters .Add( "level", level );

		Analytics.CustomEvent( eventName, parameters );

		CleanLevel();

		if( level == 0 )
		{
			// Level 0, the menu scenery, lowers the terrain to y = -2; every other level keeps it
			// at 0.
			Terrain.position = new Vector3( Terrain.position.x, -2f, Terrain.position.z );
		}
		else
		{
			Terrain.position = new Vector3( Terrain.position.x, 0f, Terrain.position.z );
		}

		hayTrenes = false;

		tren01 = null;
		tren02 = null;

		GameCoinsCount = 0;

		currentLevel = level;
		String actualLevel = String.Format( "{0}", level );
		PlayerCarInstance.indexTriggersParticles = 0;

		WinGame = false;
		FailGame = false;
		GameOver = false;
		TimerToStart = 4f;
		OilRectFull = 224.6f;
		swipeDirection = SwipeDirection.Up;

		policias = new List<Transform>();
		policiasMiniMap = new List<Transform>();
		timePoliciaLento = new List<float>();

		checkPoints = new List<Transform>();
		checkPointsMiniMap = new List<Transform>();

		OilAmmount = 100.0f;
		OilMax = 200.0f;
		oldStreet = null;

		mapDim = new Rect( 0f, 0f, 0f, 0f );

		if( Application.platform == RuntimePlatform.Android )
		{
			// On Android the streaming assets are inside the package and are read through WWW; on
			// other platforms they are plain files under streamingAssetsPath.
			Map = LoadFromStreamingAssets( "nivel" + actualLevel );
		}
		else
		{
			Map = Load( Application.streamingAssetsPath + "/nivel" + actualLevel );
		}

		GameObject CanvasFondo = GameObject.Find( "BackgroundImage" );
		if( CanvasFondo != null )
		{
			RectTransform rt = CanvasFondo.GetComponent<RectTransform>();

			if( controlType == ControlType.Joystick )
			{
				VirtualJoystick js = CanvasFondo.GetComponent<VirtualJoystick>();
				js.ResetJoystick();
			}
			else
			{
				// In swipe mode the joystick background is pushed far off screen on x.
				rt.anchoredPosition = new Vector3( -10000f, CanvasFondo.transform.position.y, CanvasFondo.transform.position.z );
			}
		}

		// BuildBuildings blanks the cells its pieces cover, so BuildStreets must come after it or
		// it would also build roads on those cells.
		BuildBuildings( Map );
		BuildStreets( Map );

		// Must follow BuildStreets, because SetLevelVars sends a speed to each car in policias,
		// and that list is only filled while streets are built.
		SetLevelVars();

		playerCar.SendMessage( "Restart" );
	}

	/// <summary>
	/// Reads the value after '=' in each of the first four header fields, by position only: player
	/// speed, police speed, fuel capacity and daylight. Example: field values 12, 10, 150 and 0 set
	/// both speeds, make OilMax 150 and turn DayLight off. A header with fewer than four fields or
	/// a value that is not a number throws.
	/// </summary>
	void SetLevelVars()
	{
		String[] vars = firstline.Split( ';' );
		int PlayerSpd = Convert.ToInt32( vars[ 0 ].Split( '=' ) [ 1 ] );
		int PoliceSpd = Convert.ToInt32( vars[ 1 ].Split( '=' ) [ 1 ] );
		int Gasoline = Convert.ToInt32( vars[ 2 ].Split( '=' ) [ 1 ] );
		int DayLightActive = Convert.ToInt32( vars[ 3 ].Split( '=' ) [ 1 ] );

		playerCar.SendMessage( "SetSpd", PlayerSpd );

		foreach( Transform t in policias )
		{
			t.SendMessage( "SetSpd", PoliceSpd );
		}

		// A larger capacity makes each tile change cost less: 150 gives 100/150, about 0.67
		// percent per tile.
		OilMax = Gasoline;

		if( DayLightActive == 1 )
		{
			DayLight.SetActive( true );
		}
		else
		{
			DayLight.SetActive( false );
		}
	}

	void Config()
	{
		ControlsConfig.SetActive( true );
		ControlsMenu.SetActive( false );
		ButtonsMenu.SetActive( false );
		ControlsSelectCar.SetActive( false );
	}

	void Retry()
	{
		StartCoroutine( StartLevelCoroutine( currentLevel ) );
	}

	void Menu()
	{
		StartCoroutine( StartMenuCoroutine() );
	}

	/// <summary>
	/// Leaves the config or car selection screen for the menu, flushing PlayerPrefs first. It
	/// resets each menu button's animation and reloads user data, which re-equips the car stored
	/// under "carSelected".
	/// </summary>
	void ChangeToMenu()
	{
		// We save the selected settings on menu enter
		PlayerPrefs.Save();

		ControlsSelectCar.SetActive( false );
		ControlsConfig.SetActive( false );
		ControlsMenu.SetActive( true );
		ButtonsMenu.SetActive( true );

		SelectCarCamera.enabled = false;
		CarCamera.enabled = false;
		MenuCamera.enabled = true;

		foreach( Transform t in ButtonsMenu.transform )
		{
			t.gameObject.SendMessage( "ResetAnim" );
		}

		LoadUserData();
	}

	/// <summary>
	/// Fades a full-screen overlay in at 1 alpha per second, about one second, rebuilds the menu
	/// while the screen is covered, then fades back out and destroys the overlay.
	/// StartLevelCoroutine and StartGameCoroutine use the same pattern.
	/// </summary>
	IEnumerator StartMenuCoroutine()
	{
		Transform canvasFade = Instantiate( canvasFadePrefab, Vector3.zero, Quaternion.identity );
		CanvasGroup canvasGroup = canvasFade.GetComponent<CanvasGroup>();

		while( canvasGroup.alpha < 1 )
		{
			canvasGroup.alpha += Time.deltaTime / 1.0f;
			yield return null;
		}

		StartMenu();

		while( canvasGroup.alpha > 0 )
		{
			canvasGroup.alpha -= Time.deltaTime / 1.0f;
			yield return null;
		}

		Destroy( canvasFade.gameObject );
	}

	IEnumerator StartLevelCoroutine( int level )
	{
		Transform canvasFade = Instantiate( canvasFadePrefab, Vector3.zero, Quaternion.identity );
		CanvasGroup canvasGroup = canvasFade.GetComponent<CanvasGroup>();

		while( canvasGroup.alpha < 1 )
		{
			canvasGroup.alpha += Time.deltaTime / 1.0f;
			yield return null;
		}

		ControlsSelectCar.SetActive( false );
		ButtonsEndGame.SetActive( false );
		ControlsEndGame.SetActive( false );
		ButtonsWinGame.SetActive( false );
		ControlsWinGame.SetActive( false );
		ControlsMenu.SetActive( false );
		ControlsInGame.SetActive( true );
		StartLevel( level );

		while( canvasGroup.alpha > 0 )
		{
			canvasGroup.alpha -= Time.deltaTime / 1.0f;
			yield return null;
		}

		Destroy( canvasFade.gameObject );
	}

	/// <summary>
	/// Increments the level first, so Update's unlock check and the map file name both use the new
	/// number.
	/// </summary>
	void NextLevel()
	{
		currentLevel++;
		StartCoroutine( StartLevelCoroutine( currentLevel ) );
	}

	/// <summary>
	/// Stores the level in startLevel because StartGameCoroutine takes no argument and reads it
	/// once the fade has covered the screen.
	/// </summary>
	public void FadeOutAndStartGame( int level )
	{
		startLevel = level;
		StartCoroutine( StartGameCoroutine() );
	}

	IEnumerator StartGameCoroutine()
	{
		Transform canvasFade = Instantiate( canvasFadePrefab, Vector3.zero, Quaternion.identity );
		CanvasGroup canvasGroup = canvasFade.GetComponent<CanvasGroup>();

		while( canvasGroup.alpha < 1 )
		{
			canvasGroup.alpha += Time.deltaTime / 1.0f;
			yield return null;
		}

		StartGame( startLevel );

		while( canvasGroup.alpha > 0 )
		{
			canvasGroup.alpha -= Time.deltaTime / 1.0f;
			yield return null;
		}

		Destroy( canvasFade.gameObject );
	}

	/// <summary>
	/// Ends the level once: GameOver turns true on the first call, and every later call does
	/// nothing until StartLevel clears it. A win adds the level's coins to the saved total and
	/// reports them; a loss shows "Out of fuel" when OilAmmount is below 1 and a blank cause
	/// otherwise. Both paths set swipeDirection to Down and reset the joystick.
	/// </summary>
	public void FinishGame( bool win )
	{
		if( GameOver == false )
		{
			Debug.Log( "FinishGame: " + win.ToString() );
			GameOver = true;
			WinGame = win;
			FailGame = !WinGame;

			if( WinGame )
			{
				ButtonsEndGame.SetActive( false );
				ControlsInGame.SetActive( false );
				ControlsEndGame.SetActive( false );
				ControlsWinGame.SetActive( true );
				ButtonsWinGame.SetActive( true );
				ControlsSelectCar.SetActive( false );

				CountCoins += GameCoinsCount;
				UpdateCoins();

				// GameObject.Find only finds active objects, so the win panel has to be switched
				// on before this lookup; the same holds for TextFailCause.
				GameObject go = GameObject.Find( "TextCollectedCoins" );
				Text txt = go.GetComponent<Text>();
				txt.text = String.Format( "You collected {0} coins", GameCoinsCount );
			}
			else
			{
				ButtonsEndGame.SetActive( true );
				ControlsInGame.SetActive( false );
				ControlsEndGame.SetActive( true );
				ButtonsWinGame.SetActive( false );
				ControlsWinGame.SetActive( false );
				ControlsSelectCar.SetActive( false );

				GameObject go = GameObject.Find( "TextFailCause" );
				Text txt = go.GetComponent<Text>();

				if( OilAmmount < 1f )
				{
					txt.text = "Out of fuel";
				}
				else
				{
					txt.text = String.Empty;
				}
			}

			swipeDirection = SwipeDirection.Down;

			GameObject CanvasFondo = GameObject.Find( "BackgroundImage" );
			if( CanvasFondo != null )
			{
				VirtualJoystick js = CanvasFondo.GetComponent<VirtualJoystick>();
				js.ResetJoystick();
			}
		}
	}

	/// <summary>
	/// Drives gameplay only in real levels (currentLevel above 0). After game over it just holds
	/// swipeDirection at Down. Before the start it runs the countdown; after it, each frame checks
	/// for a win, moves the trains, ticks the smoke timers, charges fuel per tile and updates the
	/// minimap. Swipe input is read in every real-level frame.
	/// </summary>
	void Update()
	{
		if( currentLevel > 0 )
		{
			
			if( GameOver == true )
			{
				swipeDirection = SwipeDirection.Down;
			}
			else
			{
				// TimerToStart starts at 4 and is truncated for display, so the label shows 3, 2,
				// 1 and then "Go!" during its last second. Example: 3.5 shows "3", and 0.4 shows
				// "Go!".
				if( TimerToStart > 0f )
				{
					TimerToStart -= Time.deltaTime;

					GameObject go = GameObject.Find( "TextTimer" );
					textTimer = go.GetComponent<Text>();

					// textTimer is cached here because the gameplay branch clears it every frame;
					// the countdown always runs first in a level, so it is set by then.
					if( ( int ) TimerToStart == 0 )
					{
						textTimer.text = "Go!";
					}
					else
					{
						textTimer.text = String.Format( "{0}", ( int ) TimerToStart );
					}
						
					OilImage.color = new Color( 1.0f, 1.0f, 0f );
					OilRect.SetInsetAndSizeFromParentEdge( RectTransform.Edge.Left, 
						8f, OilRectFull * OilAmmount / 100.0f );
				}
				else
				{
					textTimer.text = String.Empty;
					// DeleteCheckPoint empties this list as checkpoints are taken. Once FinishGame
					// sets GameOver, Update takes the game-over branch on the following frames, so
					// this block runs once per win.
					if( checkPoints.Count == 0 )
					{
						FinishGame( true );

						// Only winning the highest unlocked level opens a new one. Example:
						// winning level 3 with maxUnlockLevel 3 makes it 4, while replaying level
						// 2 changes nothing.
						if( currentLevel >= maxUnlockLevel )
						{
							maxUnlockLevel++;
							PlayerPrefs.SetInt( "maxUnlockLevel", maxUnlockLevel );
							SaveUserData();
						}
					}

					//Movimiento de los trenes
					if( hayTrenes )
					{
						// Only a '>' cell turns trains on. Train 1 spawns 10 units before the '>'
						// cell, moves +x at 10 units per second, and is destroyed 20 units past
						// the ']' cell; the frame after, a new one spawns. At most one of each
						// train exists at a time.
						if( tren01 == null )
						{
							Vector3 trenIniPos = new Vector3( posIniTren01.x - 10.0f, posIniTren01.y + 0.28f, posIniTren01.z );
							tren01 = Instantiate( trenPrefab01, trenIniPos, Quaternion.Euler( 0, 90.0f, 0 ) );
							tren01.SetParent( GameObjectCityParent );

							Rigidbody rb = tren01.GetComponent<Rigidbody>();
							rb.velocity = new Vector3( 10.0f, 0f, 0f );
						}
						else
						{
							if( tren01.position.x > ( posFinTren01.x + 20.0f ) )
							{
								Destroy( tren01.gameObject );
								tren01 = null;
							}
						}

						// Train 2 runs the other way: it spawns 20 units past the '<' cell on +x,
						// moves -x, and is removed 20 units beyond the '[' cell.
						if( tren02 == null )
						{
							Vector3 trenFinPos = new Vector3( posIniTren02.x + 20.0f, posIniTren02.y + 0.28f, posIniTren02.z );
							tren02 = Instantiate( trenPrefab02, trenFinPos, Quaternion.Euler( 0, 90.0f, 0 ) );
							tren02.SetParent( GameObjectCityParent );

							Rigidbody rb = tren02.GetComponent<Rigidbody>();
							rb.velocity = new Vector3( -10.0f, 0f, 0f );
						}
						else
						{
							if( tren02.position.x < ( posFinTren02.x - 20.0f ) )
							{
								Destroy( tren02.gameObject );
								tren02 = null;
							}
						}
					}

					//Decrecimiento del timer de policia lento
					for( int i = 0; i < timePoliciaLento.Count; i++ )
					{
						// Each police car's slow timer counts down to 0 and never goes below it;
						// ProcessSmokeTrigger sets it to 1 second and GetSmokeTrapped reports
						// whether it is still above 0.
						if( timePoliciaLento[ i ] > 0 )
						{
							timePoliciaLento[ i ] -= Time.deltaTime;

							if( timePoliciaLento[ i ] < 0 )
							{
								timePoliciaLento[ i ] = 0;
							}
						}
					}

					// Fuel is charged only when both this frame's and last frame's tiles were
					// found and their "row,col" names differ, so the first frame and frames with
					// no tile cost nothing. Example: OilAmmount 50 draws a bar of 224.6 * 50 / 100
					// = 112.3.
					StreetInfo currentStreet = GetStreetInfoCurrentPosicion( posicionPlayer );
					if( oldStreet != null && currentStreet != null &&
						currentStreet.Id != oldStreet.Id )
					{
						OilAmmount -= ( 100.0f / OilMax );
						OilRect.SetInsetAndSizeFromParentEdge( RectTransform.Edge.Left, 
							8f, OilRectFull * OilAmmount / 100.0f );
					}
					// The bar turns red below 25 percent and is yellow otherwise.
					if( OilAmmount < 25f )
					{
						OilImage.color = new Color( 1.0f, 0f, 0f );
					}
					else
					{
						OilImage.color = new Color( 1.0f, 1.0f, 0f );
					}
					oldStreet = currentStreet;

					RectTransform rtMiniMap = panelMiniMap.GetComponent<RectTransform>();
					RectTransform rtPlayerMiniMap = playerMiniMap.GetComponent<RectTransform>();
					rtPlayerMiniMap.anchoredPosition = GetPosMiniMap( posicionPlayer.x, posicionPlayer.z, rtMiniMap );

					// Marker i is paired with police car i, which relies on the lists being
					// index-aligned.
					int index = 0;
					foreach( Transform t in policias )
					{
						RectTransform rtPolice = policiasMiniMap[ index ].GetComponent<RectTransform>();
						rtPolice.anchoredPosition = GetPosMiniMap( t.position.x, t.position.z, rtMiniMap );
						index++;
					}

					index = 0;
					foreach( Transform t in checkPoints )
					{
						RectTransform rtCheckPoint = checkPointsMiniMap[ index ].GetComponent<RectTransform>();
						rtCheckPoint.anchoredPosition = GetPosMiniMap( t.position.x, t.position.z, rtMiniMap );
						index++;
					}
				}
			}

			// Swipe input applies only in control type 0 and reads the first touch. While the
			// touch moves, the direction follows the larger axis of its displacement from where
			// the movement began; a frame in which the touch does not move ends the gesture.
			if( Input.touchCount>0 && controlType == 0 )
			{
				if( Input.GetTouch( 0 ).deltaPosition.sqrMagnitude != 0 ) 
				{
					if( !swiping ) 
					{ 
						swiping = true; 
						lastPosition = Input.GetTouch( 0 ).position; 
					} 
					else 
					{ 
						Vector2 currentTouch = Input.GetTouch( 0 ).position; 
						Vector2 diferencia = currentTouch - lastPosition;
						// When both axes are equal the vertical branch wins. Example: a
						// displacement of (30, -50) gives Down.
						if( Mathf.Abs( diferencia.x ) > Mathf.Abs( diferencia.y ) ) 
						{
							if( diferencia.x > 0 ) 
							{
								swipeDirection = SwipeDirection.Right;
							} 
							else 
							{
								swipeDirection = SwipeDirection.Left; 
							} 
						} 
						else 
						{
							if( diferencia.y > 0 ) 
							{
								swipeDirection = SwipeDirection.Up; 
							} 
							else 
							{
								swipeDirection = SwipeDirection.Down; 
							} 
						} 
					} 
				} 
				else 
				{
					swiping = false; 
				}
			}
		}
	}

	/// <summary>
	/// Gives every police car whose BoxCollider bounds overlap the smoke bounds a 1-second slow
	/// timer; index i matches policias and timePoliciaLento.
	/// </summary>
	public void ProcessSmokeTrigger( Bounds particleBounds )
	{
		int i = 0;
		foreach( Transform p in policias )
		{
			BoxCollider bc = p.GetComponent<BoxCollider>();
			if( bc.bounds.Intersects( particleBounds ) )
			{
				timePoliciaLento[ i ] = 1;
			}
			i++;
		}
	}

	/// <summary>
	/// True only while the given car's slow timer is above 0; a transform that is not in policias
	/// returns false.
	/// </summary>
	public bool GetSmokeTrapped( Transform policeTransform )
	{
		int i = 0;
		foreach( Transform p in policias )
		{
			if( p == policeTransform )
			{
				if( timePoliciaLento[ i ] > 0 )
				{
					return true;
				}
			}
			i++;
		}

		return false;
	}

	/// <summary>
	/// Scales a world x/z position linearly into the minimap panel, leaving a 6-unit margin and
	/// lifting y by 5. Example: xMin 1000, width 100 and a panel width of 206 put x = 1050 at 50 *
	/// 200 / 100 = 100.
	/// </summary>
	Vector2 GetPosMiniMap( float posX, float posZ, RectTransform rtMiniMap )
	{
		Vector2 pos;
		pos.x = ( posX - mapDim.xMin ) * ( rtMiniMap.rect.width - 6.0f ) / mapDim.width;
		pos.y = ( posZ - mapDim.yMin ) * ( rtMiniMap.rect.height - 6.0f ) / mapDim.height + 5.0f;

		return pos;
	}

	/// <summary>
	/// Fills every slot of the row with the given character.
	/// </summary>
	static void Populate( char[] arr, char value )
	{
		for( int i = 0; i < arr.Length; i ++ ) 
			arr[ i ] = value;
	}

	/// <summary>
	/// Reads a UTF-8 map file. The first line becomes firstline and each later line becomes a
	/// 1200-character row padded with spaces, between two all-space padding rows. Any exception,
	/// such as a missing file or more than 1200 columns or about 800 rows, is logged and gives
	/// null.
	/// </summary>
	char[][] Load( string fileName )
	{
		try
		{
			string line;
			firstline = null;
			int lengthX = 0;
			// A fixed capacity of 800 rows; Map row 1 holds the first line after the header.
			char[][] arrMap = new char[ 800 ][]; 
			arrMap[ lengthX ] = new char[ 1200 ];
			Populate( arrMap[ lengthX ], ' ' ); // prefill with spaces
			lengthX++;

			StreamReader theReader = new StreamReader( fileName, Encoding.UTF8);
			using( theReader )
			{
				do
				{
					line = theReader.ReadLine();

					if( line != null )
					{
						if( firstline == null )
						{
							firstline = line;
						}
						else
						{
							arrMap[ lengthX ] = new char[ 1200 ]; 

							char[] caracteres = line.ToCharArray();

							for( int i = 0; i < caracteres.Length; i++ ) 
							{
								arrMap[ lengthX ][ i ] = caracteres[ i ];

								//Patch to UTF-8
								if( arrMap[ lengthX ][ i ] < 32 )
								{
									// Control characters below 32 become spaces, so they never
									// take part in tile matching.
									arrMap[ lengthX ][ i ] = ' ';
								}
							}

							for( int i = caracteres.Length; i < 1200; i++ ) 
							{
								arrMap[ lengthX ][ i ] = ' ';
							}

							lengthX++;
						}
					}
				}
				while( line != null );

				// Closing padding row, so the last map row also has a row below it to read.
				arrMap[ lengthX ] = new char[ 1200 ]; 
				Populate( arrMap[ lengthX ], ' ' ); // prefill with spaces
				lengthX++;

				// Header plus 20 map lines gives 22: the 20 rows and the two padding rows.
				CantidadLineas = lengthX;
				theReader.Dispose();

				return arrMap;
			}
		}
		catch( Exception e )
		{
			Debug.Log( e.Message );
			return null;
		}
	}

	/// <summary>
	/// Builds the same grid as Load, from text fetched through WWW (the way Android reads streaming
	/// assets); it waits in a loop until the request is done. The text is split on '\n', so a final
	/// newline adds one more all-space row.
	/// </summary>
	char[][] LoadFromStreamingAssets( string fileName )
	{
		try
		{
			string line;
			firstline = null;
			int lengthX = 0;
			char[][] arrMap = new char[ 800 ][]; 
			arrMap[ lengthX ] = new char[ 1200 ];
			Populate( arrMap[ lengthX ], ' ' ); // prefill with spaces
			lengthX++;

			string filePath = Application.streamingAssetsPath + "/" + fileName;

			var loadingMap = new WWW(filePath);
			while( !loadingMap.isDone )
			{}
			string map = loadingMap.text;
			loadingMap.Dispose();

			// "\n"[0] is the newline character, used as the split separator.
			string[] splitMap = map.Split( "\n"[ 0 ] );

			foreach( string sm in splitMap )
			{
				line = sm;
				if( line != null )
				{
					if( firstline == null )
					{
						firstline = line;
					}
					else
					{
						arrMap[ lengthX ] = new char[ 1200 ]; 

						char[] caracteres = line.ToCharArray();

						for( int i = 0; i < caracteres.Length; i++ ) 
						{
							arrMap[ lengthX ][ i ] = caracteres[ i ];
						}

						for( int i = caracteres.Length; i < 1200; i++ ) 
						{
							arrMap[ lengthX ][ i ] = ' ';
						}

						lengthX++;
					}
				}
			}

			arrMap[ lengthX ] = new char[ 1200 ]; 
			Populate( arrMap[ lengthX ], ' ' ); // prefill with spaces
			lengthX++;

			CantidadLineas = lengthX;

			return arrMap;
		}
		catch( Exception e )
		{
			Debug.Log( e.Message );
			return null;
		}
	}

	/// <summary>
	/// Exact, case-sensitive linear search for the string.
	/// </summary>
	public bool InArray( string chr, string[] array )
	{
		foreach( string al in array )
		{
			if( al == chr )
				return true;
		}

		return false;
	}

	/// <summary>
	/// Turns each map character into world objects. Cell (row, col) maps to world (1000 + 3.815 *
	/// col, 0.01, 1000 - 3.815 * row), so rows run toward -z. Example: (2, 3) gives (1011.445,
	/// 0.01, 992.37). Cells holding an object or pickup are overwritten with the road character
	/// they lie on, so later neighbour checks and GetStreetInfoByName see plain road.
	/// </summary>
	void BuildStreets( char[][] charMap )
	{
		Vector3 newPos = new Vector3( 1000f, 0.01f, 1000f );
		mapDim.xMin = newPos.x;
		mapDim.yMin = newPos.z;
		mapDim.xMax = newPos.x;
		mapDim.yMax = newPos.z;

		for( int yIndex = 0; yIndex < CantidadLineas; yIndex ++ )
		{
			int yIndexArriba = yIndex - 1;
			int yIndexAbajo = yIndex + 1;

			// Scans the full 1200-column width, so mapDim and the tiles cover only the cells that
			// hold characters.
			for( int xIndex = 0; xIndex < charMap[ yIndex ].Length; xIndex ++ )
			{
				int xIndexIzquierda = xIndex - 1;
				int xIndexDerecha = xIndex + 1;

				newPos = new Vector3( 1000f + xIndex * 3.815f, 0.01f, 1000f - yIndex * 3.815f );
				Transform thingToBuild = null;

				// mapDim starts from the world point of cell (0, 0) and grows to include every
				// non-space cell.
				if( charMap[ yIndex ][ xIndex ] != ' ' )
				{
					if( newPos.x < mapDim.xMin ) 
						mapDim.xMin = newPos.x;
					if( newPos.z < mapDim.yMin ) 
						mapDim.yMin = newPos.z;
					if( newPos.x > mapDim.xMax ) 
						mapDim.xMax = newPos.x;
					if( newPos.z > mapDim.yMax ) 
						mapDim.yMax = newPos.z;
				}

				// The tile is picked from the neighbours: a blank or rail cell above, below, left
				// or right gives a three-way intersection turned away from that side, checked in
				// that order; when no side is blank it becomes a four-way crossRoad.
				if( charMap[ yIndex ][ xIndex ] == '+' ) // road type 1
				{
					// Dirijo hacia arriba
					if( charMap[ yIndexArriba ][ xIndex ] == ' ' ||
						charMap[ yIndexArriba ][ xIndex ] == '=' )
					{
						thingToBuild = Instantiate( intersectionRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 0.0f ) );
					}
					// Dirijo hacia abajo
					else if( charMap[ yIndexAbajo ][ xIndex ] == ' ' ||
						charMap[ yIndexAbajo ][ xIndex ] == '=' )
					{
						thingToBuild = Instantiate( intersectionRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 180.0f ) );
					}
					// Dirijo hacia izquierda
					else if( charMap[ yIndex ][ xIndexIzquierda ] == ' ' ||
						charMap[ yIndex ][ xIndexIzquierda ] == '|' )
					{
						thingToBuild = Instantiate( intersectionRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, -90.0f ) );
					}
					// Dirijo hacia derecha
					else if( charMap[ yIndex ][ xIndexDerecha ] == ' ' ||
						charMap[ yIndex ][ xIndexDerecha ] == '|' )
					{
						thingToBuild = Instantiate( intersectionRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 90.0f ) );
					}
					else
					{
						thingToBuild = Instantiate( crossRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 0.0f ) );
					}
				}
				else if( charMap[ yIndex ][ xIndex ] == '-' ) // road type 2
				{
					thingToBuild = Instantiate( simpleRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 90.0f ) );
				}
				else if( charMap[ yIndex ][ xIndex ] == '|' ) // road type 3
				{
					// Vertical road. A street light goes 1.7 units left on even rows or 1.7 units
					// right, turned 180 degrees, on odd rows, so the lights alternate sides.
					thingToBuild = Instantiate( simpleRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 0.0f ) );

					// Row parity alone picks the side.
					int par = yIndex % 2;
					if( par == 0 )
					{
						Vector3 posFarola = new Vector3( newPos.x - 1.7f, newPos.y, newPos.z );
						Transform farola = Instantiate( streetLight, posFarola, Quaternion.Euler( 0f, 0.0f, 0.0f ) );
						farola.SetParent( GameObjectCityParent );
					}
					else
					{
						Vector3 posFarola = new Vector3( newPos.x + 1.7f, newPos.y, newPos.z );
						Transform farola = Instantiate( streetLight, posFarola, Quaternion.Euler( 0f, 180.0f, 0.0f ) );
						farola.SetParent( GameObjectCityParent );
					}
				}
				else if( charMap[ yIndex ][ xIndex ] == 'P' ) // Police Car
				{
					// The cell becomes '|' so police cars, the player and coins sit on a plain
					// vertical road for turn lookups; 'F', 'N', 'O' and 'M' become '-' in the same
					// way.
					charMap[ yIndex ][ xIndex ] = '|';
					thingToBuild = Instantiate( simpleRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 0.0f ) );
					newPos.y += 0.04f;
					Transform t = Instantiate( policeCar, newPos, Quaternion.Euler( 0f, 0f, 0f ) );
					t.SetParent( GameObjectCityParent );
					policias.Add( t );
					timePoliciaLento.Add( 0f );

					Transform tMM = Instantiate( policiaMiniMap, Vector3.zero, Quaternion.identity, panelMiniMap );
					policiasMiniMap.Add( tMM );
				}
				else if( charMap[ yIndex ][ xIndex ] == 'C' ) // Colectivo
				{
					charMap[ yIndex ][ xIndex ] = '|';
					thingToBuild = Instantiate( simpleRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 0.0f ) );
					newPos.y += 0.04f;
					Transform t = Instantiate( colectivo, newPos, Quaternion.Euler( 0f, 0f, 0f ) );
					t.SetParent( GameObjectCityParent );
				}
				else if( charMap[ yIndex ][ xIndex ] == 'L' ) // Player Car
				{
					charMap[ yIndex ][ xIndex ] = '|';
					thingToBuild = Instantiate( simpleRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 0.0f ) );
					newPos.y += 0.04f;
					playerCar.position = newPos;
				}
				else if( charMap[ yIndex ][ xIndex ] == 'F' ) // CheckPoint
				{
					// The checkpoint is added to checkPoints with a minimap marker at the same
					// index; DeleteCheckPoint keeps both lists in step.
					charMap[ yIndex ][ xIndex ] = '-';
					thingToBuild = Instantiate( simpleRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 90.0f ) );
					newPos.y += 0.04f;
					Transform t = Instantiate( checkPointBallon, newPos, Quaternion.Euler( 0f, 0f, 0f ) );
					t.SetParent( GameObjectCityParent );
					checkPoints.Add( t );

					Transform tMM = Instantiate( checkPointMiniMap, Vector3.zero, Quaternion.identity, panelMiniMap );
					checkPointsMiniMap.Add( tMM );
				}
				else if( charMap[ yIndex ][ xIndex ] == 'N' ) // Surtidor
				{
					charMap[ yIndex ][ xIndex ] = '-';
					thingToBuild = Instantiate( simpleRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 90.0f ) );
					newPos.y += 0.04f;
					Transform t = Instantiate( surtidor, newPos, Quaternion.Euler( 0f, 0f, 0f ) );
					t.SetParent( GameObjectCityParent );
				}
				else if( charMap[ yIndex ][ xIndex ] == 'O' ) // Nitro
				{
					charMap[ yIndex ][ xIndex ] = '-';
					thingToBuild = Instantiate( simpleRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 90.0f ) );
					newPos.y += 0.8f;
					Transform t = Instantiate( nitro, newPos, Quaternion.Euler( -90f, 0f, 0f ) );
					t.SetParent( GameObjectCityParent );
				}
				else if( charMap[ yIndex ][ xIndex ] == '=' ) // railRoad01
				{
					Transform t;

					// A rail cell with a vertical road above it is a crossing: it gets railRoad02
					// and becomes '|', so neighbour checks treat it as road. Other '=' cells stay
					// rail, which '+', '*', canTurnUp and canTurnDown treat like an empty cell
					// above or below.
					if( charMap[ yIndexArriba ][ xIndex ] == '|' )
					{
						t = Instantiate( railRoad02, newPos, Quaternion.Euler( 0.0f, 0.0f, 0.0f ) );
						charMap[ yIndex ][ xIndex ] = '|';
					}
					else
					{
						t = Instantiate( railRoad01, newPos, Quaternion.Euler( 0.0f, 0.0f, 0.0f ) );
					}

					t.SetParent( GameObjectCityParent );
				}
				else if(charMap[ yIndex ][ xIndex ] == '>') //// railRoad01
				{
					Transform t = Instantiate( railRoad01, newPos, Quaternion.Euler( 0.0f, 0.0f, 0.0f ) );
					t.SetParent( GameObjectCityParent );
					// Rail ends: '>' and ']' mark where train 1 starts and ends, '<' and '[' where
					// train 2 starts and ends; only '>' sets hayTrenes.
					posIniTren01 = newPos;
					hayTrenes = true;
				}
				else if(charMap[ yIndex ][ xIndex ] == ']') //// railRoad01
				{
					Transform t = Instantiate( railRoad01, newPos, Quaternion.Euler( 0.0f, 0.0f, 0.0f ) );
					t.SetParent( GameObjectCityParent );
					posFinTren01 = newPos;
				}
				else if(charMap[ yIndex ][ xIndex ] == '<') //// railRoad01
				{
					Transform t = Instantiate( railRoad01, newPos, Quaternion.Euler( 0.0f, 0.0f, 0.0f ) );
					t.SetParent( GameObjectCityParent );
					posIniTren02 = newPos;
				}
				else if(charMap[ yIndex ][ xIndex ] == '[') //// railRoad01
				{
					Transform t = Instantiate( railRoad01, newPos, Quaternion.Euler( 0.0f, 0.0f, 0.0f ) );
					t.SetParent( GameObjectCityParent );
					posFinTren02 = newPos;
				}
				else if(charMap[ yIndex ][ xIndex ] == '*') // road corner
				{
					// Ploncho vertical
					if( charMap[ yIndexArriba ][ xIndex ] == ' ' || charMap[ yIndexArriba ][ xIndex ] == '=' )
					{
						// Cara a izquierda
						if( charMap[ yIndex ][ xIndexIzquierda ] == ' ' || charMap[ yIndex ][ xIndexIzquierda ] == '|' )
						{
							// Corner orientation: blank or rail above with blank or '|' on the
							// left gives 0; blank above with road on the left gives 90; road above
							// with blank on the left gives 270; otherwise 180.
							thingToBuild = Instantiate( cornerRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 0.0f ) );
						}
						else
						{
							thingToBuild = Instantiate( cornerRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 90.0f ) );
						}
					}
					// Ploncho cara a izquierda
					else if( charMap[ yIndex ][ xIndexIzquierda ] == ' ' || charMap[ yIndex ][ xIndexIzquierda ] == '|' )
					{
						thingToBuild = Instantiate( cornerRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 270.0f ) );
					}
					else
					{
						thingToBuild = Instantiate( cornerRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 180.0f ) );
					}
				} 
				else if(charMap[ yIndex ][ xIndex ] == '$') // Coins
				{
					// Vertical road with three coins 1 unit up, spread along z; 'M' is the
					// horizontal form, with the coins spread along x.
					charMap[ yIndex ][ xIndex ] = '|';
					thingToBuild = Instantiate( simpleRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 0.0f ) );
					Instantiate( Coin, newPos + new Vector3(0, 1, 0), Quaternion.Euler( 0.0f, 0.0f, 0.0f ), GameObjectCityParent);
					Instantiate( Coin, newPos + new Vector3(0, 1, 1), Quaternion.Euler( 0.0f, 0.0f, 0.0f ), GameObjectCityParent);
					Instantiate( Coin, newPos + new Vector3(0, 1, -1), Quaternion.Euler( 0.0f, 0.0f, 0.0f ), GameObjectCityParent);
				} 
				else if(charMap[ yIndex ][ xIndex ] == 'M') // Coins
				{
					charMap[ yIndex ][ xIndex ] = '-';
					thingToBuild = Instantiate( simpleRoad, newPos, Quaternion.Euler( -90.0f, 0.0f, 90.0f ) );
					Instantiate( Coin, newPos + new Vector3(0, 1, 0), Quaternion.Euler( 0.0f, 0.0f, 0.0f ), GameObjectCityParent);
					Instantiate( Coin, newPos + new Vector3(1, 1, 0), Quaternion.Euler( 0.0f, 0.0f, 0.0f ), GameObjectCityParent);
					Instantiate( Coin, newPos + new Vector3(-1, 1, 0), Quaternion.Euler( 0.0f, 0.0f, 0.0f ), GameObjectCityParent);
				} 

				// Every road tile is stretched by 0.5 on local z, named "row,col" and parented for
				// CleanLevel. That name is the only link from a raycast hit back to its Map cell.
				if( thingToBuild != null )
				{
					thingToBuild.localScale = thingToBuild.localScale + new Vector3( 0, 0f, 0.5f );
					thingToBuild.gameObject.name = String.Format( "{0},{1}", yIndex, xIndex );
					thingToBuild.SetParent( GameObjectCityParent );
				}
			}
		}
	}

	/// <summary>
	/// Places multi-cell pieces. At each cell the tags are tried in order against the run of
	/// characters starting there, and the first match wins. Its piece is centred on an L-by-L
	/// square, where L is the tag length. Tags listed in Buildings also fill that square with
	/// Builds[0] tiles. The whole square is then set to spaces, so later cells and BuildStreets
	/// skip it.
	/// </summary>
	void BuildBuildings( char[][] charMap )
	{
		for( int yIndex = 0; yIndex < CantidadLineas; yIndex ++ )
		{
			for( int xIndex = 0; xIndex < charMap[ yIndex ].Length; xIndex ++ )
			{
				Transform thingToBuild = Builds[ 0 ];
				bool longError = false;
				float despX = 0.0f;
				float despY = 0.0f;
				int longitudSprite = 1;

				for( int i = 0; i < Tags.Length; i++ )
				{
					string cadena = String.Empty;

					// The tag is matched horizontally only, although the cells it claims form a
					// square.
					for( int j = 0; j < Tags[ i ].Length; j++ )
					{
						try
						{
							cadena += charMap[ yIndex ][ xIndex + j ];
						}
						catch
						{
							// Reading past the end of the row throws; the flag rules out a match
							// for that tag.
							longError = true;
							break;
						}
					}
						
					if( Tags[ i ] == cadena && longError == false )
					{
						longitudSprite = Tags [ i ].Length;
						// The offset (L - 1) / 2 centres the piece. Example: L = 3 at (5, 10)
						// places it at the centre of cell (6, 11).
						despX = ( longitudSprite - 1 ) * 0.5f;
						despY = ( longitudSprite - 1 ) * 0.5f;

						thingToBuild = Builds [ i ];
						Vector3 newPos = new Vector3( 1000f + ( xIndex + despX ) * 3.815f, 0.01f, 1000f - ( yIndex + despY ) * 3.815f );
						Transform t = Instantiate( thingToBuild, newPos, Quaternion.Euler( 0f, 0f, 0f ), GameObjectCityParent );
						t.gameObject.name = String.Format( "{0},{1}", yIndex, xIndex );

						if( InArray( Tags[ i ], Buildings ) == true )
						{
							// construcciones especiales de varios cuadrados
							for( int altoSprite = 0; altoSprite < longitudSprite; altoSprite ++ )
							{
								for( int anchoSprite = 0; anchoSprite < longitudSprite; anchoSprite ++ )
								{
									newPos = new Vector3( 1000f + ( xIndex + anchoSprite ) * 3.815f, 0.01f, 1000f - ( yIndex + altoSprite ) * 3.815f );
									t = Instantiate( Builds[ 0 ], newPos, Quaternion.Euler( 0f, 0f, 0f ) );
									t.gameObject.name = String.Format( "{0},{1}", yIndex, xIndex );
									t.SetParent( GameObjectCityParent );
								}
							}
						}

						//Anulo los espacios que he ocupado
						for( int altoSprite = 0; altoSprite < longitudSprite; altoSprite ++ )
						{
							for( int anchoSprite = 0; anchoSprite < longitudSprite; anchoSprite ++ )
							{
								// Blanks rows yIndex to yIndex + L - 1, so a matched square has to
								// fit inside the filled rows.
								charMap[ yIndex + altoSprite ][ xIndex + anchoSprite ] = ' ';
							}
						}

						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Casts a ray straight up from posActual; the 20 only scales the direction, and the distance
	/// is unlimited. When the hit tile's upper neighbour is road, neither blank nor rail, it
	/// returns the tile's x so the caller can line up with the column; otherwise 0. Tiles sit at x
	/// of 1000 or more, so 0 never matches a real tile.
	/// </summary>
	public float canTurnUp( Vector3 posActual )
	{
		float ret = 0.0f;
		RaycastHit hit;
		// Building pieces share the "row,col" naming and their cells were blanked, so a hit on one
		// gives Current ' '.
		if( Physics.Raycast( posActual, ( Vector3.up * 20 ), out hit ) )
		{
			StreetInfo info = GetStreetInfoByName( hit.transform.gameObject.name );
			if( info != null )
			{
				if( info.Above != ' ' && info.Above != '=' )
				{
					ret = hit.transform.position.x;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Same lookup as canTurnUp but checks the neighbour below, again treating blank and rail
	/// alike.
	/// </summary>
	public float canTurnDown( Vector3 posActual )
	{
		float ret = 0.0f;
		RaycastHit hit;
		if( Physics.Raycast( posActual, ( Vector3.up * 20 ), out hit ) )
		{
			StreetInfo info = GetStreetInfoByName( hit.transform.gameObject.name );
			if( info != null )
			{
				if( info.Below != ' ' && info.Below != '=' )
				{
					ret = hit.transform.position.x;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Turning sideways returns the tile's z for lining up with the row; only a blank left
	/// neighbour blocks the turn, and rail does not.
	/// </summary>
	public float canTurnLeft( Vector3 posActual )
	{
		float ret = 0.0f;
		RaycastHit hit;
		if( Physics.Raycast( posActual, ( Vector3.up * 20 ), out hit ) )
		{
			StreetInfo info = GetStreetInfoByName( hit.transform.gameObject.name );
			if( info != null )
			{
				if( info.Left != ' ' )
				{
					ret = hit.transform.position.z;
				}
			}
		}

		return ret;
	}

	public float canTurnRight( Vector3 posActual )
	{
		float ret = 0.0f;
		RaycastHit hit;
		if( Physics.Raycast( posActual, ( Vector3.up * 20 ), out hit ) )
		{
			StreetInfo info = GetStreetInfoByName( hit.transform.gameObject.name );
			if( info != null )
			{
				if( info.Right != ' ' )
				{
					ret = hit.transform.position.z;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Rebuilds cell info from an object name "row,col", taking the cell and its four neighbours
	/// from Map. A name that does not split into exactly two parts gives null; a part that is not a
	/// number throws.
	/// </summary>
	StreetInfo GetStreetInfoByName( string name )
	{
		StreetInfo info = null;
		// Example: "12,40" gives Current Map[12][40] and Above Map[11][40].
		string[] split = name.Split( new Char[] { ',' } );

		if( split.Length == 2 )
		{
			int yIndex = Convert.ToInt32( split[ 0 ] );
			int xIndex = Convert.ToInt32( split[ 1 ] );

			info = new StreetInfo() 
			{ 
				Id = name, 
				Current = Map[ yIndex ][ xIndex ], 
				Above = Map[ yIndex - 1 ][ xIndex ], 
				Below = Map[ yIndex + 1 ][ xIndex ], 
				Left = Map[ yIndex ][ xIndex - 1 ], 
				Right = Map[ yIndex ][ xIndex + 1 ] };
		}

		return info;
	}

	/// <summary>
	/// Returns the cell info of whatever collider the upward ray hits first, or null when nothing
	/// is hit.
	/// </summary>
	public StreetInfo GetStreetInfoCurrentPosicion( Vector3 posActual )
	{
		RaycastHit hit;
		if( Physics.Raycast( posActual, ( Vector3.up * 20 ), out hit ) )
		{
			return GetStreetInfoByName( hit.transform.gameObject.name );
		}

		return null;
	}

	/// <summary>
	/// Removes a taken checkpoint from checkPoints and destroys its minimap marker. The checkpoint
	/// object itself is left alone here, and a transform not in the list is ignored.
	/// </summary>
	public void DeleteCheckPoint( Transform cp )
	{
		int index = -1;
		int i = 0;
		foreach( Transform t in checkPoints )
		{
			if( t == cp )
			{
				index = i;
				break;
			}
			i++;
		}

		if( index != -1 )
		{
			// The marker list is index-aligned with checkPoints, so the same index is removed from
			// both.
			checkPoints.RemoveAt( index );

			Transform tMM = checkPointsMiniMap[ index ];
			Destroy( tMM.gameObject );
			checkPointsMiniMap.RemoveAt( index );
		}
	}

	/// <summary>
	/// Plays clip index clip on this object's AudioSource when sounds are on; assigning a new clip
	/// replaces any that is still playing.
	/// </summary>
	public void PlaySound( int clip )
	{
		if( soundsState == 1 )
		{
			GetComponent<AudioSource>().clip = audioClip[ clip ]; 
			GetComponent<AudioSource>().Play();
		}
	}
}
