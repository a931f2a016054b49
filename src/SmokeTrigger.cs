using UnityEngine;

/// <summary>
/// On the car's exhaust: while the smoke plays, police cars inside the box it covers behind the car
/// are slowed by GameManager.
/// </summary>
public class SmokeTrigger : MonoBehaviour {
    private GameManager GameManagerInstance;
    private ParticleSystem particles;

    public Vector3 size = new Vector3(4f, 4f, 8f);

    void Awake()
    {
        GameObject gameManagerObject = GameObject.Find("GameManager");
        GameManagerInstance = gameManagerObject.GetComponent<GameManager>();
        particles = GetComponent<ParticleSystem>();
    }

    void Update() {

        if(particles.isPlaying)
        {
            Vector3 center = transform.position - transform.rotation * Vector3.forward * (size.z / 2);
            GameManagerInstance.ProcessSmokeTrigger(new Bounds(center, size));
        }

    }
}
