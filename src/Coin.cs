using UnityEngine;

public class Coin : MonoBehaviour {
    private GameManager GameManagerInstance;
    private GameObject coin;

    void Awake()
    {
        GameObject gameManagerObject = GameObject.Find("GameManager");
        GameManagerInstance = gameManagerObject.GetComponent<GameManager>();
    }

    public void setCoin(GameObject go)
    {
        // Counts for this level only; FinishGame banks it on a win.
        GameManagerInstance.GameCoinsCount++;
        coin = go;
    }

    public void EndCoinDisappear(int i)
    {
       Destroy(coin);
    }
}
