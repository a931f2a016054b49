/*
 * Removes a checkpoint balloon: StartBallonDisappear has the GameManager located in Awake delete
 * the parent checkpoint, and EndBallonDisappear destroys that parent object.
 */
using UnityEngine; 
public class FlagBalloon : MonoBehaviour {
    private GameManager GameManagerInstance;
    void Awake()
    {
        GameObject gameManager =  GameObject.Find("GameManager");
        GameManagerInstance = gameManager.GetComponent<GameManager>();
    }
    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }

    public void StartBallonDisappear(int i)
    {
        GameManagerInstance.DeleteCheckPoint(transform.parent);
    }

    public void EndBallonDisappear(int i)
    { 
        // Destroying the parent also removes this balloon, its child.
        Object.Destroy(transform.parent.gameObject); 
    }
}
