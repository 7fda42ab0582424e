/*
 * A wolf entity that moves in straight lines toward a goal and drives a state machine on each
 * arrival. CreateWolf places a new wolf at a random map corner, Init resets its fields and creates
 * the state machine, and FindTarget puts it into the sheep-seeking state. Each frame Update moves
 * it by velocity and calls Tick when it reaches the goal, which updates the state machine.
 * StartRunning sets the next goal, velocity and facing. Shot lowers health, and at zero Runaway
 * switches the wolf to the runaway state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Wolf : GameEntity
{
	public GameObject shadow;
	public GameObject emoticon;
	
	public SheepFacing facing;
	
	/// <summary>
	/// World-space target. StartRunning keeps its z at the wolf's own z.
	/// </summary>
	public Vector3 walkingGoal;
	
	/// <summary>
	/// Init sets this to 100 and each Shot takes 20, so the fifth hit sends the wolf away.
	/// </summary>
	public float health;
	
	public Vector3 startPosition;
	
	public bool isLeaving;
	
	/// <summary>
	/// World units per second. StartRunning gives it a length of 60 pointing toward the goal.
	/// </summary>
	public Vector3 velocity;
	
	/// <summary>
	/// Stores a reference to the caller's list, so changes made to that list are seen through
	/// GetNavPath.
	/// </summary>
	private List<NavGraphNode> _navPath;
	
	private StateMachine<Wolf> _stateMachine;

	public Sprite[] shadowSprites;
	
	public void Init()
	{
		this.type = GameEntity.ObjectType.Object_Wolf;
		
		emoticon.SetActive (false);
		
		health = 100f;
		
		this.isLeaving = false;

        // The state machine is created once and kept if Init runs again.
        if ( _stateMachine == null )
        {
            _stateMachine = new StateMachine<Wolf>( this );
        }
	}
	
	public static GameObject CreateWolf( Vector3 pos )
	{
		GameObject prefab = Resources.Load("Prefabs/Wolf") as GameObject;
		GameObject wolf = GameObject.Instantiate(prefab);

        Wolf wolfComp = wolf.GetComponent<Wolf>();

        // Keeps the prefab's z, so only x and y come from the chosen corner.
        float z = wolf.transform.position.z;
        wolfComp.startPosition = Wolf.GetStartingPosition();
        wolfComp.startPosition.z = z;

		wolf.transform.position = wolfComp.startPosition;

		// Init must run before FindTarget, which uses the state machine.
		wolfComp.Init();

        wolfComp.FindTarget();
		
		return wolf;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector2 currentPosition = new Vector2(this.transform.position.x, this.transform.position.y);
		
		float distanceMoved = velocity.magnitude * Time.deltaTime;
		
		float distFromGoal = Vector2.Distance(currentPosition, walkingGoal);
		
		// If this frame's step would pass the goal, the wolf snaps to it and Tick runs the state
		// machine before the move below.
		if(distanceMoved > distFromGoal)
		{
			Vector3 temp = transform.position;
			
			temp.x = walkingGoal.x;
			temp.y = walkingGoal.y;
			
			transform.position = temp;
			this.Tick();
		}
		
		transform.position += velocity * Time.deltaTime;
		
		// Screen y is negated, so a wolf lower on screen gets a higher order and draws in front:
		// screen y 100 gives -100, which is above the -300 of screen y 300. Every SpriteRenderer
		// in the hierarchy gets the same order.
		int sortingOrder = (int)Camera.main.WorldToScreenPoint(transform.position).y * -1;

		this.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;

		SpriteRenderer[] sprites = this.GetComponentsInChildren<SpriteRenderer>();
		foreach( SpriteRenderer sprite in sprites)
		{
			sprite.sortingOrder = sortingOrder;
		}
	}
	
	public void ShowRunawayEmoticon()
	{
		emoticon.SetActive (true);
	}
	
	public void HideEmoticon()
	{
		emoticon.SetActive (false);
	}
	
	public void StartRunning( Vector3 goal )
	{
        Vector3 home = this.transform.position;

        Vector3 homeToGoal = goal - home;

        homeToGoal.Normalize();

		// Speed is fixed at 60. A goal at the current position normalizes to a zero vector, so the
		// wolf stands still and takes the first branch below.
		float speed = 60f;
		velocity = homeToGoal * speed;
		
		SheepFacing oldFacing = facing;

        SpriteRenderer spriteRenderer = this.GetComponent<SpriteRenderer>();
        SpriteRenderer shadowRenderer = this.shadow.GetComponent<SpriteRenderer>();

        // Facing comes from the direction's quadrant: leftward directions are unflipped and
        // rightward ones flipped, while upward picks Facing_Right and downward Facing_Left. For
        // example, (0.6, 0.8) gives Facing_Right flipped, and (-0.6, -0.8) gives Facing_Left
        // unflipped.
        if (homeToGoal.x <= 0 && homeToGoal.y <= 0)
        {
             facing = SheepFacing.Facing_Left;
             spriteRenderer.flipX = false;
             shadowRenderer.flipX = false;
        }
        else if ( homeToGoal.x <= 0 && homeToGoal.y > 0 )
        {
            facing = SheepFacing.Facing_Right;
            spriteRenderer.flipX = false;
            shadowRenderer.flipX = false;
        }
        else if ( homeToGoal.x >= 0 && homeToGoal.y >= 0 )
        {
            facing = SheepFacing.Facing_Right;
            spriteRenderer.flipX = true;
            shadowRenderer.flipX = true;
        }
        else if ( homeToGoal.x >= 0 && homeToGoal.y <= 0 )
        {
            facing = SheepFacing.Facing_Left;
            spriteRenderer.flipX = true;
            shadowRenderer.flipX = true;
        }
        else
        {
            
        }
		
		// The animator is swapped only when facing changes, but flipX is set on every call.
		if (facing != oldFacing)
		{
			UpdateFacing();
		}
		
		walkingGoal = new Vector3(goal.x, goal.y, this.transform.position.z);
	}
	
	public void UpdateFacing()
	{
		// Facing_Right loads "Animators/wolfd", and any other facing loads "Animators/wolfu".
		string face = (facing == SheepFacing.Facing_Right) ? ("d") : ("u");
		
		string path = ("Animators/wolf" + face);
		
		RuntimeAnimatorController ctrl = Resources.Load (path, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
		
		this.GetComponent<Animator>().runtimeAnimatorController = ctrl;

        // shadowSprites is indexed by the SheepFacing value, so its order must follow that enum.
        this.shadow.GetComponent<SpriteRenderer>().sprite = this.shadowSprites[(int)facing];
	}
	
	public void Shot()
	{
		//show damage
		int soundRoll = UnityEngine.Random.Range(1, 3);
		// Range(1, 3) yields 1 or 2, which selects one of two hit sounds.
		string soundEffect = "14_wolfHit_0" + soundRoll.ToString();
		AudioManager.GetInstance().PlaySound(soundEffect);
		

		Game.Instance.AddGunShotAnim( this.transform.position );
		
		// Every hit counts one toward the shooting quest.
		QuestManager.Instance.Notify(QuestManager.QuestRequireType.QuestRequirement_ShootWolf, 0, 1);

		this.health -= 20f;
		
		// Reached on the fifth hit. The wolf shows its emoticon, runs away, posts a message and
		// drops item type 75 where it stands.
		if(health <= 0.0f)
		{
			ShowRunawayEmoticon ();

			Runaway();
			
            string message = "Yay! The wolf is running away!";
            HUD.Instance.DisplayMessage(message);
            Item.CreateAndDropItemAt( 75, this.transform.position );
		}
	}
	
	public void Runaway()
	{
		isLeaving = true;
        Game.Instance.BanishWolf();
        this._stateMachine.ChangeState( SheepState.Wolf_Runaway.Instance() );
	}
	
	public void FindTarget()
	{
        // Wolf_Running is set directly as the current state, then ChangeState moves the wolf into
        // Wolf_LookForSheep.
        this._stateMachine.SetCurrentState(SheepState.Wolf_Running.Instance());
        this._stateMachine.ChangeState(SheepState.Wolf_LookForSheep.Instance());
	}
	
	public static Vector3 GetStartingPosition()
	{
        float z = 0.0f;
		// The four corners of a 2048 by 2048 square. z is 0 here, and CreateWolf replaces it.
		Vector3[] spots = { new Vector3( 0, 0, z ), new Vector3( 0, 2048, z ), new Vector3( 2048, 0, z ), new Vector3( 2048, 2048, z ) };

		// Range(0, 4) picks each of the four corners with equal chance.
		int index = UnityEngine.Random.Range(0, spots.Length);

		return spots[ index ];
	}

    public StateMachine<Wolf> GetFSM()
    {
        return this._stateMachine;
    }

    public void SetNavPath( List<NavGraphNode> path )
    {
        this._navPath = path;
    }

    public List<NavGraphNode> GetNavPath()
    {
        return this._navPath;
    }

    /// <summary>
    /// Repeats the move, snap, Tick and sorting steps of Update in a single call.
    /// </summary>
    public void FrameUpdate()
    {
        Vector2 currentPosition = new Vector2(this.transform.position.x, this.transform.position.y);
        
        float distanceMoved = velocity.magnitude * Time.deltaTime;
        
        float distFromGoal = Vector2.Distance(currentPosition, walkingGoal);

        if (distanceMoved > distFromGoal)
        {
            Vector3 temp = transform.position;
            
            temp.x = walkingGoal.x;
            temp.y = walkingGoal.y;
            
            transform.position = temp;

            this.Tick();
        }
        
        transform.position += velocity * Time.deltaTime;
        
        int sortingOrder = (int)Camera.main.WorldToScreenPoint(transform.position).y * -1;

        this.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;

        SpriteRenderer[] sprites = this.GetComponentsInChildren<SpriteRenderer>();
        foreach( SpriteRenderer sprite in sprites)
        {
            sprite.sortingOrder = sortingOrder;
        }
    }

    public void Tick()
    {
        // Does nothing until Init has created the state machine.
        if ( this._stateMachine != null )
        {
            this._stateMachine.Update();
        }
    }
}
