/*
 * Drives a vehicle along a street grid by switching between two modes that share the step field.
 * While step is above 1, the Rigidbody carries it straight and each newly entered street cell is
 * examined. Straight pieces ('-' or '|') are only recorded. At other cells, one of the possible
 * directions is chosen, leaning toward the player's position. If GameManager allows that turn,
 * velocity is zeroed and step restarts at 0, so the following frames interpolate position and
 * rotation into the new lane before newVelocity is applied.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class Colectivo : MonoBehaviour {
    /// <summary>
    /// Looked up by object name in Awake, so it is available before Start and Update run.
    /// </summary>
    protected GameManager GameManagerInstance;

    
    protected Rigidbody rb;
    private Vector3 startPosicion;
    private Vector3 endPosicion;
    private Quaternion startRotation;
    private Quaternion endRotation;

    /// <summary>
    /// Velocity applied only when the current turn finishes.
    /// </summary>
    private Vector3 newVelocity;

    private Direccion currentDireccion;
    private StreetInfo lastInfoStreet;

    /// <summary>
    /// Rate at which step grows per second during a turn. At 3 a turn lasts about a third of a
    /// second; at 1.5 it lasts about two thirds.
    /// </summary>
    private float moveSpeed = 5f;
    /// <summary>
    /// Values in [0,1] are turn progress; 2 marks driving straight.
    /// </summary>
    protected float step = 2f;
    /// <summary>
    /// Threshold on a random value in [0,10]: only rolls at or below it keep the player-seeking
    /// direction, which is roughly 30% of the time.
    /// </summary>
    protected float ELIJE_MEJOR_CAMINO = 3f;

    protected float VELOCIDAD_COLECTIVO = 6f;

    void Awake()
    {
        GameObject gameManagerObject = GameObject.Find("GameManager");
        GameManagerInstance = gameManagerObject.GetComponent<GameManager>();
    }

    void Start() {

        rb = GetComponent<Rigidbody>();
        // Starts heading along +z at 10, matching the Arriba direction set below.
        rb.velocity = new Vector3(0, 0f, 10);
        transform.rotation = Quaternion.Euler(0, 0, 0);
        step = 2;
        currentDireccion = Direccion.Arriba;

    }

    protected void Update() {

        // After game over the vehicle is stopped once and all movement logic is skipped.
        if(GameManagerInstance.GameOver)
        {
            if(rb.velocity != Vector3.zero)
            {
                rb.velocity = new Vector3(0, 0f, 0f);
            }

            return;
        }

        Vector3 currentPosicion = transform.position;
        // Street and turn queries use a point 10 units above the vehicle.
        currentPosicion.y += 10;


        if(step <= 1)
        {
            step += moveSpeed * Time.deltaTime;
            transform.position = Vector3.Lerp(startPosicion, endPosicion, step);

            transform.rotation = Quaternion.Lerp(startRotation, endRotation, step);

            // Near the end the turn is snapped exactly onto endPosicion. Roll is cleared, and step
            // is set back to 2 so the next frame resumes street checks.
            if(1 - step < 0.01f)
            {
                step = 2;
                rb.velocity = newVelocity;
                transform.position = endPosicion;
                transform.rotation = Quaternion.Euler(endRotation.eulerAngles.x, endRotation.eulerAngles.y, 0);
            }

        }else
        {
            // Reset on every straight frame, so a slower U-turn speed never carries over to the
            // next turn.
            moveSpeed = VELOCIDAD_COLECTIVO / 2;

            StreetInfo info = GameManagerInstance.GetStreetInfoCurrentPosicion(currentPosicion);

            if(info == null)
            {
                return;
            }

            // The first cell seen is only recorded, so no turn is taken there.
            if(lastInfoStreet == null)
            {
                lastInfoStreet = info;
            }

            // Each cell is handled once, not on every frame spent inside it.
            if(lastInfoStreet.Id == info.Id)
            {
                return;
            }
         

            if(info.Current == '-' || info.Current == '|')
            {
                lastInfoStreet = info;
                return;
            }


            List<Direccion> caminosPosibles = info.GetCaminosPosibles(currentDireccion);

            Direccion direccion = caminosPosibles[0];
            // The loop keeps the direction toward the player along the axis with the larger gap.
            // For example, with the player 8 ahead in z and 3 to the left, and both Arriba and
            // Izquierda possible, Arriba wins (8 > 3). If no direction points toward the player,
            // the first path is kept.
            float minDistancia = 0;


            Vector3 posPlayer = GameManagerInstance.posicionPlayer;

            foreach(Direccion dir in caminosPosibles)
            {
                if(posPlayer.z < currentPosicion.z && dir == Direccion.Abajo && Math.Abs(posPlayer.z - currentPosicion.z) > minDistancia)
                {
                    direccion = dir;
                    minDistancia = Math.Abs(posPlayer.z - currentPosicion.z);
                }

                if(posPlayer.z > currentPosicion.z && dir == Direccion.Arriba && Math.Abs(posPlayer.z - currentPosicion.z) > minDistancia)
                {
                    direccion = dir;
                    minDistancia = Math.Abs(posPlayer.z - currentPosicion.z);
                }

                if(posPlayer.x < currentPosicion.x && dir == Direccion.Izquierda && Math.Abs(posPlayer.x - currentPosicion.x) > minDistancia)
                {
                    direccion = dir;
                    minDistancia = Math.Abs(posPlayer.x - currentPosicion.x);
                }

                if(posPlayer.x > currentPosicion.x && dir == Direccion.Derecha && Math.Abs(posPlayer.x - currentPosicion.x) > minDistancia)
                {
                    direccion = dir;
                    minDistancia = Math.Abs(posPlayer.x - currentPosicion.x);
                }
            }

            float rndValue = UnityEngine.Random.Range(0f, 10f);

            if(rndValue > ELIJE_MEJOR_CAMINO)
            {
                // Mathf.Round returns a float, so the float Range over [0, Count-1] is used and
                // Convert rounds it to the nearest index. With 3 paths, 1.4 gives 1 and 1.6 gives
                // 2.
                int index = Convert.ToInt32(UnityEngine.Random.Range(0, Mathf.Round(caminosPosibles.Count - 1)));
                direccion = caminosPosibles[index];
            }


            // Gira hacia arriba
            if(direccion == Direccion.Arriba)
            {

                // A return of 0 means the turn is not possible here. Otherwise it is the x of the
                // target lane, and the end point lies 2 units ahead in z.
                float turnPosX = GameManagerInstance.canTurnUp(currentPosicion);

                if(turnPosX != 0)
                {
                    // Reversing direction gets a quarter-speed, slower turn.
                    if(currentDireccion == Direccion.Abajo)
                    {
                        moveSpeed = VELOCIDAD_COLECTIVO / 4;
                    }


                    startPosicion = transform.position;
                    startRotation = transform.rotation;

                    endRotation = Quaternion.Euler(0, 0, 0);
                    endPosicion = new Vector3(turnPosX, startPosicion.y, startPosicion.z + 2);

                    // Velocity is cleared because Update moves the transform directly while the
                    // turn runs.
                    rb.velocity = new Vector3(0, 0, 0);
                    newVelocity = new Vector3(0, 0, VELOCIDAD_COLECTIVO);
                    step = 0;

                    currentDireccion = Direccion.Arriba;
                }

            }

            // Gira hacia abajo
            if(direccion == Direccion.Abajo)
            {

                float turnPosX = GameManagerInstance.canTurnDown(currentPosicion);

                if(turnPosX != 0)
                {
                    if(currentDireccion == Direccion.Arriba)
                    {
                        moveSpeed = VELOCIDAD_COLECTIVO / 4;
                    }


                    startPosicion = transform.position;
                    startRotation = transform.rotation;

                    endRotation = Quaternion.Euler(0, 180, 0);
                    endPosicion = new Vector3(turnPosX, startPosicion.y, startPosicion.z - 2);

                    rb.velocity = new Vector3(0, 0, 0);
                    newVelocity = new Vector3(0, 0, -VELOCIDAD_COLECTIVO);
                    step = 0;

                    currentDireccion = Direccion.Abajo;
                }

            }
     
            // Gira hacia la izquiera
            if(direccion == Direccion.Izquierda)
            {

                float turnPosZ = GameManagerInstance.canTurnLeft(currentPosicion);

                if(turnPosZ != 0)
                {
                    if(currentDireccion == Direccion.Derecha)
                    {
                        moveSpeed = VELOCIDAD_COLECTIVO / 4;
                    }


                    startPosicion = transform.position;
                    startRotation = transform.rotation;

                    endRotation = Quaternion.Euler(0, -90, 0);
                    endPosicion = new Vector3(startPosicion.x - 2, startPosicion.y, turnPosZ);

                    rb.velocity = new Vector3(0, 0, 0);
                    newVelocity = new Vector3(-VELOCIDAD_COLECTIVO, 0, 0);
                    step = 0;

                    currentDireccion = Direccion.Izquierda;
                }

            }

            // Gira hacia la derecha
            if(direccion == Direccion.Derecha)
            {

                float turnPosZ = GameManagerInstance.canTurnRight(currentPosicion);

                if(turnPosZ != 0)
                {
                    if(currentDireccion == Direccion.Izquierda)
                    {
                        moveSpeed = VELOCIDAD_COLECTIVO / 4;
                    }

                    startPosicion = transform.position;
                    startRotation = transform.rotation;

                    endRotation = Quaternion.Euler(0, 90, 0);
                    endPosicion = new Vector3(startPosicion.x + 2, startPosicion.y, turnPosZ);

                    rb.velocity = new Vector3(0, 0, 0);
                    newVelocity = new Vector3(VELOCIDAD_COLECTIVO, 0, 0);
                    step = 0;
                    
                    currentDireccion = Direccion.Derecha;
                }

            }


            // Recorded even when no turn happened, so this cell is not examined again.
            lastInfoStreet = info;
        }

      

    }

    private void OnCollisionEnter(Collision col)
    {

    }


}
