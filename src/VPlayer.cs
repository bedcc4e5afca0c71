/*
 * Drives a 2D character from keyboard and mouse: running, a jump whose height depends on how long
 * W is held, wall sliding, wall jumping and a mouse-aimed slash. Update handles input, aiming and
 * per-frame velocity shaping. FixedUpdate casts a ray down to the "Ground" layer to manage the
 * animator's Jump flag. The Jump flag also blocks a second jump. isWallJump suspends input,
 * movement and aiming until FreezeX clears it. isRight is shared by the wall ray, the dust offsets
 * and the wall-jump direction.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class VPlayer : MonoBehaviour
{
    public float speed;
    public float power;
    public Vector3 direction;
    Animator pAnimator;
    Rigidbody2D pRig2D;
    SpriteRenderer sp;
    public bool isEnemy = false;

    [Header("Jump System")]
    [SerializeField] float jumpUp;
    [SerializeField] float fallMultiplier;
    [SerializeField] float jumpTime;
    [SerializeField] float jumpMuitiplier;
    Vector2 vecGravity;
    bool isJumping;
    float JumpCounter;
    public GameObject Jdust;
    public GameObject walldust;

    [Header("Wall Jump System")]
    public Transform wallChk;
    public float wallchkDistance;
    public LayerMask wLayer;
    bool isWall;
    public float slidingSpeed;
    public float wallJumpPower;
    public bool isWallJump;

    [Header("Attack System")]
    public GameObject Vslash;
    Vector2 MousePos;
    Vector3 dir;
    float angle;
    Vector3 dirNo;

    /// <summary>
    /// +1 when facing right, -1 when facing left; it multiplies ray directions, effect offsets and
    /// wall-jump x velocity.
    /// </summary>
    float isRight = 1f;

    void Start()
    {
        pAnimator = GetComponent<Animator>();
        pRig2D = GetComponent<Rigidbody2D>();

        direction = Vector2.zero;
        sp = GetComponent<SpriteRenderer>();

        // Points upward with gravity's magnitude; gravity (0,-9.81) gives (0,9.81), so subtracting
        // it pulls down and adding it pushes up.
        vecGravity = new Vector2(0, -Physics2D.gravity.y);

    }

    void Update()
    {
        // Skipping these while wall jumping keeps Move from overwriting the launch velocity.
        if(isWallJump != true)
        {
            KeyInput();
            Move();

            mousePos();
        }
        // Jump System
        if (Input.GetKeyDown(KeyCode.W) && !pAnimator.GetBool("Jump"))
        {
            // The Jump flag is cleared only by FixedUpdate near ground, so W cannot start another
            // normal jump in mid-air.
            Jump();
            isJumping = true;
            JumpCounter = 0;
            pAnimator.SetBool("Jump", true);

            JumpDust();
        }
        // fall faster then jump for smooth 
        if (pRig2D.velocity.y < 0)
        {
            // Extra fall acceleration; gravity 9.81, fallMultiplier 2 and deltaTime 0.02 remove
            // about 0.39 from y velocity each frame.
            pRig2D.velocity -= vecGravity * fallMultiplier * Time.deltaTime;
        }

        if (pRig2D.velocity.y > 0 && isJumping)
        {
            // Upward boost lasts at most jumpTime seconds while rising; releasing W ends it early,
            // shortening the jump.
            JumpCounter += Time.deltaTime;
            if (JumpCounter > jumpTime) isJumping = false;

            pRig2D.velocity += vecGravity * jumpMuitiplier * Time.deltaTime;
        }

        if (Input.GetKeyUp(KeyCode.W))
        {
            isJumping = false;
        }

        // Wall Slide System
        isWall = Physics2D.Raycast(wallChk.position, Vector2.right * isRight, wallchkDistance, wLayer);
        // isWall comes from a ray toward the facing side, wallchkDistance long, on wLayer only.
        pAnimator.SetBool("Wall", isWall);

        // Wall Slide 
        if (isWall == true)
        {
            isWallJump = false;
            // Scales y velocity every frame, so a slidingSpeed of 0.5 halves it each frame,
            // damping both falling and rising.
            pRig2D.velocity = new Vector2(pRig2D.velocity.x, pRig2D.velocity.y * slidingSpeed);

            if (Input.GetKeyDown(KeyCode.W))
            {
                isWallJump = true;
                // The 0.6 x offset places the dust on the wall side.
                GameObject wallEffect = Instantiate(walldust, transform.position + new Vector3(0.6f * isRight, -0.32f, 0), Quaternion.identity);
                wallEffect.GetComponent<SpriteRenderer>().flipX = sp.flipX;
                // isWallJump is cleared by FreezeX after 0.3 seconds, restoring input.
                Invoke("FreezeX", 0.3f);
                // Launches away from the wall; isRight 1 and wallJumpPower 10 give (-10, 9), then
                // facing and isRight flip to match.
                pRig2D.velocity = new Vector2(-isRight * wallJumpPower, wallJumpPower * 0.9f);
                sp.flipX = !sp.flipX;       // flipX에 반대로 대입 하여 좌우 반전
                isRight = -isRight;
                
            }

        }
         
    }

    private void FixedUpdate()
    {
        Debug.DrawRay(pRig2D.position, Vector3.down, new Color(0, 1, 0));
        // Ground probe reaches 0.8 units, but landing needs under 0.6.
        RaycastHit2D rayHit = Physics2D.Raycast(pRig2D.position, Vector3.down, 0.8f, LayerMask.GetMask("Ground"));


        if (pRig2D.velocity.y < 0)
        {
            if (rayHit.collider != null)
            {
                if (rayHit.distance < 0.6f)
                {
                    pAnimator.SetBool("Jump", false);
                }
            }
            else if (isWall == false)
            {
                // Falling with no ground below and no wall sets Jump, so walking off a ledge also
                // blocks jumping.
                pAnimator.SetBool("Jump", true);
            }
            else if (isWall == true)
            {
                pAnimator.SetBool("Wall", true);
            }
        }
    }

    void KeyInput()
    {
        direction.x = Input.GetAxisRaw("Horizontal");

        if (direction.x < 0)

        {
            sp.flipX = true;
            // isRight changes only on nonzero input, so facing persists while idle.
            isRight = -1;
            pAnimator.SetBool("Run", true);
        }
        else if (direction.x > 0)
        {
            sp.flipX = false;
            isRight = 1;
            pAnimator.SetBool("Run", true);
        }

        else if (direction.x == 0)
        {
            pAnimator.SetBool("Run", false);

        }
        if (Input.GetMouseButtonDown(0))
        {
            pAnimator.SetTrigger("Attack");
        }
    }
    void Move()
    {
        if(isEnemy == true) return; // 적인 경우 기능 취소로 리턴 처리.

        if (direction.x != 0)
        {
            // With zero input x velocity is kept, preserving wall-jump and slash momentum.
            pRig2D.velocity = new Vector2(direction.x * speed, pRig2D.velocity.y);
        }
    }
    public void Jump()
    {
        // Replaces vertical velocity outright, discarding any fall speed.
        pRig2D.velocity = new Vector2(pRig2D.velocity.x, jumpUp);
    }
    public void mousePos()
    {
        Transform player = GetComponent<Transform>();
        MousePos = Input.mousePosition;
        MousePos = Camera.main.ScreenToWorldPoint(MousePos);
        Vector3 MousePosAtZZero = new Vector3(MousePos.x, MousePos.y, 0f);

        dir = MousePosAtZZero - player.position;
        // Aim angle in degrees from the +x axis, e.g. mouse straight above gives 90.
        angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
    }
    public void AttSlash()
    {
        // dir comes from the last mousePos call, which is skipped during wall jumps.
        pRig2D.AddForce(dir.normalized * power, ForceMode2D.Impulse);
        GameObject slash = Instantiate(Vslash, transform.position, Quaternion.identity);

        // Aiming straight up or down (dir.x 0) faces left; isRight is not changed here.
        if (dir.x <= 0)
        {
            sp.flipX = true;
        }
        else
        {
            sp.flipX = false;
        }
    }
    public void RandDust(GameObject dust)
    {
        GameObject effect = Instantiate(dust, transform.position + new Vector3(-0.2152977f, -0.472f, 0), Quaternion.identity);
    }
    public void JumpDust()
    {
        // Dust appears only off the wall; wall jumps spawn walldust instead.
        if (isWall == false)
        {
            GameObject effect = Instantiate(Jdust, transform.position + new Vector3(0f, -0.14f, 0), Quaternion.identity);
        }
    }
    void FreezeX()
    {
        isWallJump = false;
    }
}
