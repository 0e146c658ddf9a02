/*
 * Drives one player object. It reads keys, spends and recharges energy for shots and pushes,
 * tracks health, and updates bars, colours and a hurt overlay each frame. Start chooses which keys
 * and camera shake a copy uses and, in networked play, disables the copy the local machine does
 * not own. Update handles actions and state, FixedUpdate applies movement forces, and collision
 * and trigger callbacks feed health, overlay opacity and camera shake. In networked
 * non-splitscreen play, shots, pushes, explosions and movement are mirrored through RPCs, and a
 * timer runs FindClosestBall every 0.1 s to pick the ball that tints the mesh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{

    Rigidbody rig;
    public float speed = 50f;
    public float health = 100f;
    public float energy = 100f;
    /// <summary>
    /// Energy regained per second; at 3, an empty bar refills to 15 (one shot) in 5 s and to 100 in
    /// about 33 s.
    /// </summary>
    public float increasingSpeed = 3f;

    public GameObject projectile;
    public Transform shootLocation;
    CameraShake shake;

    public MeshRenderer pmesh;
    public MeshRenderer[] healthRen;
    public GameObject healthBar;
    public GameObject energyBar;

    AudioSource au;

    public bool isPlayer1;
    public bool isPlayer2;

    /// <summary>
    /// Input axis names; Start swaps them to the Player2 variants in splitscreen.
    /// </summary>
    string moveControl = "Move";
    string shootControl = "Shoot";
    string pushControl = "Push";

    // For recognizing movement
    private Vector3 lastPosition;
    private Quaternion lastRotation;

    public GameObject pushTrigger;
    /// <summary>
    /// True for 0.3 s after a push; while set, Update tags pushTrigger so projectiles touching it
    /// are destroyed and incoming Damage triggers are ignored.
    /// </summary>
    public bool push;
    public EllipsoidParticleEmitter pushEffect;

    private bool canPush;
    private bool canShoot;

    public GameScript game;

    public Color healthColor1;
    public Color healthColor2;

    public GameObject explosionEffect;
    /// <summary>
    /// Set when health reaches zero; blocks shooting, pushing, moving and taking damage. Outside
    /// single player it clears once regenerated health reaches 100.
    /// </summary>
    bool broken;

    public Texture2D hurtEffect;
    /// <summary>
    /// Alpha of the hurt overlay drawn in OnGUI; a hit sets it to 0.8 and it fades at 0.2 per
    /// second, so it lasts about 4 s.
    /// </summary>
    float opacity;

    public Color lowEnergyColor = Color.red;

    public List<Transform> balls;
    Transform closest;
    public float closestDistance;
    public Color defaultColor;
    public Color secondColor;
    Color currentColor;
    /// <summary>
    /// Blend factor toward defaultColor, taken from the squared distance to the nearest ball.
    /// </summary>
    public float cFloat;
    /// <summary>
    /// Low-energy flash strength: set to 1 when an action lacks energy, then falls by 3 per second,
    /// reaching 0 in about 0.33 s.
    /// </summary>
    float cFloat2;

    void Start()
    {
        rig = GetComponent<Rigidbody>();
        au = GetComponent<AudioSource>();
        // Needs an object named GameManager that has a GameScript; Find returns null otherwise and
        // GetComponent on it throws.
        game = GameObject.Find("GameManager").GetComponent<GameScript>();
        if (!game.splitscreen)
        {
            shake = Camera.main.GetComponent<CameraShake>();

            //Multis
            if (game.multiplayer)
            {
                // Each machine drives only its own player: the server keeps player 1 and a client
                // keeps player 2. Disabling the script stops Update, FixedUpdate and OnGUI for the
                // other copy.
                if (isPlayer1 && Network.isClient)
                {
                    enabled = false;
                }

                if (isPlayer2 && Network.isServer)
                {
                    enabled = false;
                }
            }
        }
        else
        {
            if (isPlayer1)
            {
                shake = game.cam1.GetComponent<CameraShake>();
            }
            if (isPlayer2)
            {
                moveControl = "Player2 Move";
                shootControl = "Player2 Shoot";
                pushControl = "Player2 Push";
                shake = game.cam2.GetComponent<CameraShake>();
            }
        }
        // Refreshes the closest ball ten times a second rather than every frame; the result
        // reaches Update through the closest field.
        InvokeRepeating("FindClosestBall", 0.1f, 0.1f);
    }

    void Update()
    {
        // && binds tighter than ||, so the first key set works for player 1 or for the enabled
        // copy on a client. The second key set works only for player 2 when not a client.
        if (Input.GetKeyDown(game.shoot) && (isPlayer1 || Network.isClient) ||
                        Input.GetKeyDown(game.shoot2) && isPlayer2 && !Network.isClient)
        {
            if (!broken && !game.gameOver)
            {
                // A shot needs 15 energy; short of that, cFloat2 = 1 starts the low-energy flash
                // instead.
                if (energy >= 15)
                {
                    // RPCMode.All runs Shoot on the sender too, so here the local projectile comes
                    // from the RPC rather than from Instantiate.
                    if (game.multiplayer && !game.splitscreen)
                    {
                        GetComponent<NetworkView>().RPC("Shoot", RPCMode.All, shootLocation.position, shootLocation.rotation);
                    }
                    else
                    {
                        Instantiate(projectile, shootLocation.position, shootLocation.rotation);
                    }
                    au.Play();
                    energy -= 15;
                    canShoot = false;
                }
                else
                {
                    cFloat2 = 1;
                }
            }
        }

        if (Input.GetKeyDown(game.push) && (isPlayer1 || Network.isClient) ||
                        Input.GetKeyDown(game.push2) && isPlayer2 && !Network.isClient)
        {
            if (!broken && !game.gameOver)
            {
                // A push costs 30 energy, twice a shot; short of that, the low-energy flash
                // starts.
                if (energy >= 30)
                {
                    push = true;

                    pushEffect.Emit();
                    // Stopping by name before restarting means a repeated push gets a fresh 0.3 s
                    // window, and an earlier timer cannot end it early.
                    StopCoroutine("DisablePush");
                    StartCoroutine("DisablePush", 0.3f);
                    pushEffect.GetComponent<AudioSource>().Play();
                    energy -= 30;

                    if (game.multiplayer && !game.splitscreen)
                    {
                        GetComponent<NetworkView>().RPC("Push", RPCMode.All);
                    }

                    canPush = false;
                }
                else
                {
                    cFloat2 = 1;
                }
            }
        }

        if (Input.GetKeyUp(game.push) && canPush == false)
        {
            canPush = true;
        }

        if (Input.GetKeyUp(game.shoot) && canShoot == false)
        {
            canShoot = true;
        }

        // RECHARGE ENERGY
        if (energy < 100)
        {
            // May overshoot 100 by one frame's worth, which the next check clamps.
            energy += (Time.deltaTime * increasingSpeed);
        }

        if (energy > 100)
        {
            energy = 100;
        }

        //Sync
        if (game.multiplayer && !game.splitscreen)
        {
            // Sends the transform to the other peers only after a move of at least 0.01 units or a
            // turn of 0.05 degrees. If both change in one frame, two RPCs go out.
            if (Vector3.Distance(transform.position, lastPosition) >= 0.01f)
            {
                lastPosition = transform.position;
                GetComponent<NetworkView>().RPC("UpdateMovement", RPCMode.Others, transform.position, transform.rotation);
            }

            if (Quaternion.Angle(transform.rotation, lastRotation) >= 0.05f)
            {
                lastRotation = transform.rotation;
                GetComponent<NetworkView>().RPC("UpdateMovement", RPCMode.Others, transform.position, transform.rotation);
            }
        }

        // In splitscreen player 2 tags its trigger Push2 and player 1 uses Push; otherwise Push is
        // used. Projectile treats both tags alike.
        if (push)
        {
            if (!game.splitscreen)
            {
                if (pushTrigger.tag != "Push")
                {
                    pushTrigger.tag = "Push";
                }
            }
            else
            {
                if (isPlayer1)
                {
                    if (pushTrigger.tag != "Push")
                    {
                        pushTrigger.tag = "Push";
                    }
                }
                if (isPlayer2)
                {
                    if (pushTrigger.tag != "Push2")
                    {
                        pushTrigger.tag = "Push2";
                    }
                }
            }
        }
        else
        {
            // Clears the tag once the push ends. The tag test limits the DisPush RPC to one call
            // per push.
            if(pushTrigger.tag == "Push" || pushTrigger.tag == "Push2")
            {
                pushTrigger.tag = "Untagged";
                if (game.multiplayer && !game.splitscreen)
                {
                    GetComponent<NetworkView>().RPC("DisPush", RPCMode.All);
                }
            }

        }

        // HEALTH
        if (!Network.isServer && !Network.isClient && !game.splitscreen) /*SINGLEPLAYER*/
        {
            // Single player: zero health spawns one explosion and ends the game; gameOver stops
            // this from repeating.
            if (health <= 0 && !game.gameOver)
            {
                health = 0;
                broken = true;

                Instantiate(explosionEffect, transform.position, transform.rotation);
                game.gameOver = true;
            }
        }
        else /*MULTIPLAYER OR SPLITSCREEN*/
        {
            
            // Networked or splitscreen play has no game over. The player breaks and explodes once,
            // then regains 15 health per second, so from 0 it acts again after about 6.7 s.
            if (health <= 0 && !broken)
            {
                health = 0;

                if (!game.splitscreen)
                {
                    GetComponent<NetworkView>().RPC("ExplosionEffect", RPCMode.All);
                }
                else
                {
                    Instantiate(explosionEffect, transform.position, transform.rotation);
                }
                
                
                broken = true;
            }

            if (broken)
            {
                health += Time.deltaTime * 15;

                if (health >= 100)
                {
                    broken = false;
                }
            }
        }

        // Clamping to 0..100 keeps the bar scale and colour factors in range.
        if (health > 100)
        {
            health = 100;
        }

        if (health < 0)
        {
            health = 0;
        }


        // UI
        healthRen[0].material.color = Color.Lerp(healthColor1, healthColor2, health * 0.01f);
        // health * 0.01 maps 0..100 onto 0..1. At 50 health the colour is halfway between
        // healthColor1 and healthColor2 and the bar is at half height.
        healthRen[1].material.color = Color.Lerp(healthColor1, healthColor2, health * 0.01f);
        healthBar.transform.localScale = new Vector3(healthBar.transform.localScale.x, health * 0.01f, healthBar.transform.localScale.z);
        energyBar.transform.localScale = new Vector3(energyBar.transform.localScale.x, energy * 0.01f, energyBar.transform.localScale.z);

        if (opacity > 0)
        {
            opacity -= 0.2f * Time.deltaTime;
        }

        // With no flash running, the second material shows how close a ball is. During a flash it
        // blends from that colour toward lowEnergyColor as cFloat2 falls.
        if(cFloat2 <= 0)
        {

            //NEARBY COLOR
            if (closest)
            {
                closestDistance = (closest.position - transform.position).sqrMagnitude;
                // Color.Lerp clamps the factor at 1, reached near a squared distance of 38 (about
                // 6.2 units). A ball 3 units away gives 9 × 0.02633 ≈ 0.24, mostly secondColor.
                cFloat = closestDistance * 0.02633f;
                pmesh.materials[1].color = Color.Lerp(secondColor, defaultColor, cFloat);
            }

            // cFloat2 drops below zero on the frame the flash ends, so it is reset to exactly 0.
            if (cFloat2 < 0)
            {
                cFloat2 = 0;
            }
        }
        else
        {
            currentColor = Color.Lerp(secondColor, defaultColor, cFloat);
            cFloat2 -= Time.deltaTime * 3;
            pmesh.materials[1].color = Color.Lerp(currentColor, lowEnergyColor, cFloat2);
        }

        // CHECK LIMITS
        if(transform.position.x > 2.92f)
        {
            // Keeps the player within x ±2.92 by placing it 0.01 inside the limit.
            transform.position = new Vector3(2.91f, transform.position.y, transform.position.z);
        }

        if (transform.position.x < -2.92f)
        {
            transform.position = new Vector3(-2.91f, transform.position.y, transform.position.z);
        }
    }

    //Funcs
    Transform FindClosestBall()
    {
        // Destroyed balls leave null entries; this removes them all.
        balls.RemoveAll(ball => ball == null);
        // Comparing squared distances gives the same order as real distances without a square
        // root.
        float distance = Mathf.Infinity;

        if (balls.Count > 0)
        {
            foreach (Transform go in balls)
            {
                Vector3 diff = go.transform.position - transform.position;
                float curDistance = diff.sqrMagnitude;
                if (curDistance < distance)
                {
                    closest = go.transform;
                    distance = curDistance;
                }
            }
        }
        // With an empty list the previous closest is returned unchanged.
        return closest;
    }

    void OnGUI()
    {
        // HURT EFFECT
        if (game.splitscreen)
        {
            // GUI rectangles start at the top left, so player 1 gets the top half and player 2 the
            // bottom half.
            if (isPlayer1 && opacity > 0)
            {
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, opacity);
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height / 2), hurtEffect);
            }

            if (isPlayer2 && opacity > 0)
            {
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, opacity);
                GUI.DrawTexture(new Rect(0, Screen.height / 2, Screen.width, Screen.height / 2), hurtEffect);
            }
        }
        else
        {
            if (opacity > 0)
            {
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, opacity);
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), hurtEffect);
            }
        }
    }

    void FixedUpdate()
    {
        // Uses the same ownership test as Update. Inside FixedUpdate, Time.deltaTime is the fixed
        // step, so the force per step stays constant.
        if (Input.GetKey(game.moveRight) && (isPlayer1 || Network.isClient) ||
                        Input.GetKey(game.moveRight2) && isPlayer2 && !Network.isClient)
        {
            if (!broken && !game.gameOver)
            {
                rig.AddForce(transform.right * 1 * speed * Time.deltaTime);
            }
        }

        if (Input.GetKey(game.moveLeft) && (isPlayer1 || Network.isClient) ||
                        Input.GetKey(game.moveLeft2) && isPlayer2 && !Network.isClient)
        {
            if (!broken && !game.gameOver)
            {
                rig.AddForce(transform.right * -1 * speed * Time.deltaTime);
            }
        }
    }

    void OnCollisionEnter(Collision other)
    {
        // Shake grows with ball speed: a ball at 10 units per second gives 0.05 × 5 = 0.25.
        if(other.transform.tag == "Ball")
        {
            // In multiplayer, player 1 shakes on the server and player 2 on a client; in
            // splitscreen each player shakes its own camera.
            if (game.multiplayer)
            {
                if (isPlayer1)
                {
                    if (Network.isServer || game.splitscreen)
                    {
                        shake.DoShake(0.05f * (other.rigidbody.velocity.magnitude / 2), 1);
                    }
                }

                if (isPlayer2)
                {
                    if (Network.isClient || game.splitscreen)
                    {
                        shake.DoShake(0.05f * (other.rigidbody.velocity.magnitude / 2), 1);
                    }
                }

            }
            else
            {
                shake.DoShake(0.05f * (other.rigidbody.velocity.magnitude / 2), 1);
            }
        }

        if (other.transform.name == "Rock1(Clone)")
        {
            // Rocks add a size term: a rock of scale 2 at speed 10 gives 0.1 × 5 + 2 × 0.2 = 0.9.
            shake.DoShake((0.1f * (other.rigidbody.velocity.magnitude / 2))+ (other.transform.localScale.x * 0.2f), 1);
        }
    }

    IEnumerator DisablePush(float wait)
    {
        yield return new WaitForSeconds(wait);
        push = false;
    }

    /// <summary>
    /// Sent by the owning peer; it sets the transform directly, with no smoothing.
    /// </summary>
    [RPC]
    void UpdateMovement(Vector3 pos, Quaternion rot)
    {
        transform.position = pos;
        transform.rotation = rot;
    }

    [RPC]
    void Shoot(Vector3 pos, Quaternion rot)
    {
        Instantiate(projectile, pos, rot);
    }

    /// <summary>
    /// Replays a push on receiving peers. Only the server sets the tag (player 1 Push, player 2
    /// Push2), and the 0.3 s timer ends the push.
    /// </summary>
    [RPC]
    void Push()
    {
        if (isPlayer1 && Network.isServer)
        {
            pushTrigger.tag = "Push";
        }

        if (isPlayer2 && Network.isServer)
        {
            pushTrigger.tag = "Push2";
        }
        pushEffect.Emit();
        pushEffect.GetComponent<AudioSource>().Play();
        StopCoroutine("DisablePush");
        StartCoroutine("DisablePush", 0.3f);
    }

    [RPC]
    void DisPush()
    {
        pushTrigger.tag = "Untagged";
    }

    [RPC]
    void ExplosionEffect()
    {
        Instantiate(explosionEffect, transform.position, transform.rotation);
    }

    void OnTriggerEnter(Collider other)
    {

        // Hits count only while the player is not broken and no push is active.
        if (other.tag == "Damage" && !broken)
        {
            if(pushTrigger.tag != "Push" && pushTrigger.tag != "Push2")
            {
                // Damage is applied by the peer that owns this player, or by any copy offline,
                // splitscreen included. At 4.935 per hit, 21 hits empty full health.
                if (((Network.isServer && isPlayer1) || (Network.isClient && isPlayer2)) || (!Network.isServer && !Network.isClient))
                {
                    health -= 4.935f;

                    opacity = 0.8f;
                    shake.DoShake(0.25f, 1);
                }
            }
        }
    }
}
