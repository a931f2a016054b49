/*
 * Refuels the player: StartFuelDisappear adds 25 to the GameManager's OilAmmount, capped at 100,
 * and EndFuelDisappear destroys the parent object.
 */
using UnityEngine;

public class FuelRefill : MonoBehaviour {
    private GameManager GameManagerInstance;

    void Awake()
    {
        GameObject gameManagerObject = GameObject.Find("GameManager");
        GameManagerInstance = gameManagerObject.GetComponent<GameManager>();
    }

    void Start() {

    }

    void Update() {

        

    }

    public void StartFuelDisappear(int i)
    {

        GameManagerInstance.OilAmmount += 25;

        // For example, 90 + 25 = 115, which is clamped to 100.
        if(GameManagerInstance.OilAmmount > 100)
        {
           GameManagerInstance.OilAmmount = 100;  
        }

    }

    public void EndFuelDisappear(int i)
    {
       Destroy(transform.parent.gameObject);
    }




}
