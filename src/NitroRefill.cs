/*
 * Finds the PlayerCar on the object named car_mds. EndNitroDisappear grants it one nitro,
 * refreshes its nitro text and button, then destroys the parent object.
 */
using UnityEngine;

public class NitroRefill : MonoBehaviour {
    private PlayerCar PlayerCarInstance;

    void Awake()
    {
        GameObject carObject = GameObject.Find("car_mds");
        PlayerCarInstance = carObject.GetComponent<PlayerCar>();
    }

    void Start() {

    }

    void Update() {

        

    }

    public void EndNitroDisappear(int i)
    {
       PlayerCarInstance.cantidadNitros++;
       PlayerCarInstance.UpdateNitroTextAndButton();

       Destroy(transform.parent.gameObject);
    }




}
