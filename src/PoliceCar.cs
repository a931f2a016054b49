using UnityEngine;

/// <summary>
/// Police car: drives the streets as the bus does, but always takes the way toward the player. It
/// holds still in the menu level and during the countdown, and runs at half speed in smoke.
/// </summary>
public class PoliceCar : Colectivo {

    void SetSpd(int spd)
    {
        VELOCIDAD_COLECTIVO = spd;
        // Random.Range(0, 10) never passes 10, so the way toward the player is always kept.
        ELIJE_MEJOR_CAMINO = 10f;
    }

    new void Update() {

        if(GameManagerInstance.currentLevel == 0 || GameManagerInstance.TimerToStart > 0)
        {
            rb.velocity = Vector3.zero;
            return;
        }

        base.Update();

        // A step above 1 means driving straight: the speed follows the smoke every frame.
        if(step > 1 && !GameManagerInstance.GameOver)
        {
            float velocidad = GameManagerInstance.GetSmokeTrapped(transform) ? VELOCIDAD_COLECTIVO / 2 : VELOCIDAD_COLECTIVO;
            rb.velocity = transform.rotation * new Vector3(0, 0, velocidad);
        }
    }
}
