/*
 * Runs a day–night cycle, periodic rain and spawning clouds from Update. current counts seconds
 * within the active stretch: a day or night phase, then a transitionDuration blend, after which
 * phase flips between 0 (day) and 1 (night) and onPhaseChange fires. blendAmt, the fraction of the
 * stretch elapsed, drives the night tint during transitions. Rain starts once machine time passes
 * the last rain plus rainWaitTime, lasts duration_rain seconds, waters grass and plays lightning
 * meanwhile. While it rains, the cloud cap and spawn rate go up.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Weather:MonoBehaviour
{
	public float duration_day = 1000;
	public float duration_night = 440;
	public float duration_rain = 10f;
	public float transitionDuration = 1f;

	/// <summary>
	/// Compared against Game's absolute machine time, the same clock that StartRaining stores in
	/// rainLastUsedTime.
	/// </summary>
	public ulong rainWaitTime = 129600;		//36 hours

	public float cloudSpawnInterval = 60f;

	public int maxClouds = 5;

	public bool enableClouds = true;

	/// <summary>
	/// Seconds spent in the current day, night or transition stretch. It is reset to zero when the
	/// stretch ends.
	/// </summary>
	private float current = 0.0f;
	
	/// <summary>
	/// 0 is day and 1 is night. Update wraps the value back to 0 after 1.
	/// </summary>
	public int phase = 0;
	/// <summary>
	/// Fraction of the current stretch elapsed, recomputed as current / duration every frame.
	/// </summary>
	public float blendAmt = 1.0f;
	
	public bool isTransitioning=false;
	public bool isRaining = false;

	/// <summary>
	/// Static, so the rain timer is shared by every instance. Start and StartRaining reset it to
	/// zero.
	/// </summary>
	private static float sRainElapsedTime = 0f;


    public GameObject timeOfDayEffect;

    public GameObject cloudPrefab;
    public GameObject cloudGroup;

    public Image nightTintPanel;

    public Sprite[] rainCloudSprites;
    public Sprite[] cloudSprites;
    public Sprite[] cloudShadowSprites;

	/// <summary>
	/// Gap that must pass before the next lightning sound. It is rerolled to a value from 1 to 9
	/// after each strike.
	/// </summary>
	private static int s_lightningInterval = 1;

	private static Weather s_Instance;

    public static event PhaseChange onPhaseChange;

	public delegate void PhaseChange();

	private static ulong s_LastLightningTime = 0;
	/// <summary>
	/// Because this starts at 0, the first UpdateClouds check passes as soon as machine time
	/// exceeds cloudSpawnInterval.
	/// </summary>
	private static ulong s_LastCloudSpawnTime = 0;

    private void Awake()
    {
        // The last Awake to run sets the shared instance. DontDestroyOnLoad keeps this object
        // alive across scene loads.
        s_Instance = this;
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
    }

    public static Weather Instance
    {
        get { return s_Instance; }
    }

    public bool IsDayTime()
    {
        return this.phase == 0;
    }

    public bool IsNight()
    {
        return this.phase == 1;
    }

    public bool IsRaining()
    {
		return isRaining;
    }

    public bool ShouldRain()
    {
		// With the default wait, a rain at time T comes again once machine time exceeds T +
		// 129600. StartRaining stores the new time, so the wait restarts with each rain.
		return Game.Instance.GetAbsoluteMachineTime() > PlayerInfo.Instance.rainLastUsedTime + rainWaitTime;
    }

	// Use this for initialization
	void Start ()
	{
		// Starts in daytime with five clouds, and the tint is set from the current blendAmt.
		this.phase = 0;

        if (this.enableClouds)
        {
            GenerateClouds(5);
        }

        SetNightTintColor();

		isRaining = false;
		sRainElapsedTime = 0f;
	}

    /// <summary>
    /// Maps the time of day onto 0..1, with day filling 0 to 0.5 and night 0.5 to 1. For example,
    /// 500 s into a 1000 s day gives 0.25, and 220 s into a 440 s night gives 0.75.
    /// </summary>
    public float GetNormalizedTime()
    {
        float duration = 0f, offset = 0f;

        switch ( this.phase )
        {
            case 0:
                {
                    duration = duration_day;
                    offset = 0f;
                }
                break;


            case 1:
                {
                    duration = duration_night;
                    offset = 0.5f;
                }
                break;
        }

        // During a transition this returns the boundary being crossed: 0.5 when leaving day and 0
        // when leaving night.
        if (this.isTransitioning)
        {
            return phase == 0 ? 0.5f : 0f;
        }

        float normalizedTime = ((current / duration) * 0.5f) + offset;

        return normalizedTime;
    }

	private void ChangeSky()
	{
        // Called as each transition begins, so phase 1 here means night is ending and the rooster
        // sounds. The day branch does nothing.
        if (phase == 0 )
		{
		}
        else if ( phase == 1 )
        {
			 AudioManager.GetInstance().PlaySound("rooster_01");
        }
	}

    private void GenerateClouds(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            GameObject go = Instantiate(cloudPrefab);

            go.transform.SetParent(this.cloudGroup.transform);

            // Range(0, 3) gives 0, 1 or 2, so each sprite array needs at least three entries. A
            // cloud's shadow uses the same index as its sprite.
            int index = UnityEngine.Random.Range(0, 3);

            Sprite sprite = null;
            // The sprite set depends on isRaining at spawn time, which is why StartRaining sets
            // the flag before calling GenerateClouds.
            if (this.isRaining )
            {
                sprite = this.rainCloudSprites[index];
            }
            else
            {
                sprite = this.cloudSprites[index];
            }

            go.GetComponent<SpriteRenderer>().sprite = sprite;

            Sprite shadowSprite = this.cloudShadowSprites[index];
            GameObject sh_go = go.GetComponent<Cloud>().shadow;
            sh_go.GetComponent<SpriteRenderer>().sprite = shadowSprite;
        }
    }

	public void StartRaining()
	{
		AudioManager.GetInstance ().PlaySound ("31_lightning_03");
        MusicController.Instance.StartRaining();
		isRaining = true;
		sRainElapsedTime = 0f;
		// Stamps the start time, so ShouldRain stays false for the next rainWaitTime.
		PlayerInfo.Instance.rainLastUsedTime = Game.Instance.GetAbsoluteMachineTime();

        // weather cloud change
        maxClouds = 10;
        // The ten clouds spawned below are added to those already present. UpdateClouds spawns
        // more only while the total is under the new cap of 10.
        cloudSpawnInterval = 5f;

        if (this.enableClouds)
        {
            GenerateClouds(10);
        }
	}

	private void StopRaining()
	{
        MusicController.Instance.StopRaining();
		isRaining = false;

        // recover weather cloud
        maxClouds = 5;
        // Restores the dry cap and spawn interval. This method removes no existing clouds, so new
        // ones spawn only once fewer than five remain.
        cloudSpawnInterval = 60f;
	}

	private void UpdateRain()
	{
        // Each rainy frame waters two random grass patches, and each one gets its own mushroom
        // roll and lightning check.
        for (int i = 0; i < 2; ++i)
        {
		    GrassPatch[] grass = Grass.Instance.GetGrassPatches();

		    int index = UnityEngine.Random.Range(0, grass.Length);

		    GrassPatch grassTile = grass[index];
		    grassTile.Water( 10 );
        
		    Game.Instance.AddWaterAnim( grassTile );
            Grass.Instance.TouchTiles();
            
		    int mushroomRoll = UnityEngine.Random.Range( 0, 1000 );

		    // Range(0, 1000) gives 0 to 999, so matching 100 is a 1-in-1000 chance. The next roll
		    // picks a healthy mushroom on any of the 50 even values out of 100, otherwise a normal
		    // one.
		    if(mushroomRoll == 100)
		    {
			    if(UnityEngine.Random.Range(0, 100) % 2 == 0)
			    {
				    Game.Instance.AddHealthyMushroom(grassTile.transform.position);	
			    }
			    else
			    {
				    Game.Instance.AddMushroom(grassTile.transform.position);
			    }
		    }

			ulong absoluteTime = Game.Instance.GetAbsoluteMachineTime();
			// Lightning fires once the time since the last strike exceeds s_lightningInterval. The
			// roll of 1 to 3 picks which of the three lightning sounds plays.
			if( absoluteTime > s_LastLightningTime + (ulong)s_lightningInterval )
			{
				int lightningSfx = UnityEngine.Random.Range( 1, 4);
				string lightningSound = "31_lightning_0" + lightningSfx.ToString();
				AudioManager.GetInstance().PlaySound(lightningSound);

				s_lightningInterval = UnityEngine.Random.Range( 1, 10 );
				s_LastLightningTime = absoluteTime;
			}
        }
	}

	// Update is called once per frame
	void Update ()
	{
		// Without a Game instance nothing advances, including the day timer and rain.
		if ( null == Game.Instance )
		{
			return;
		}

		float dt = Time.deltaTime;
		current += dt;

		float duration = 0;

        // Rain is handled before the day cycle. The frame on which rain stops does not run
        // UpdateRain.
        if (!this.isRaining)
        {
            if ( this.ShouldRain() )
            {
                this.StartRaining();
            }        
        }
        else
	    {
            sRainElapsedTime += dt;

            if (sRainElapsedTime > this.duration_rain)
            {
               this.StopRaining();
            }
            else
            {
                this.UpdateRain();
            }
	    }	    

		// During a transition the tint is refreshed every frame. It uses the previous frame's
		// blendAmt, because blendAmt is recomputed at the end of Update.
		if (isTransitioning)
		{
            duration = this.transitionDuration;
            SetNightTintColor();
		}
		else
		{
			switch ( this.phase )
			{
				case 0:
				{
					duration = duration_day;
				}
				break;


				case 1:
				{
					duration = duration_night;
				}
				break;
			}
		}
		
		// When a stretch ends, a finished transition advances the phase and fires onPhaseChange,
		// while a finished day or night starts a transition and calls ChangeSky. With the
		// defaults, one cycle is a 1000 s day, a 1 s transition, a 440 s night and another 1 s
		// transition.
		if (current > duration)
		{
			current = 0.0f;
			if (isTransitioning)
			{
				isTransitioning = false;
				this.phase++;
				if( this.phase > 1 )
				{
					this.phase = 0;
				}

                if ( null != onPhaseChange )
                {
                    onPhaseChange();
                }
			}
			else
			{
				isTransitioning = true;
				ChangeSky();
			}
		}

        // Computed after any reset, so blendAmt falls back to 0 at the start of each new stretch.
        this.blendAmt = current / duration;

        this.UpdateClouds();
	}

    private void UpdateClouds()
    {
        ulong absoluteTime = Game.Instance.GetAbsoluteMachineTime();

        // Cloud components under cloudGroup are counted every frame, so clouds removed elsewhere
        // free room for new ones.
        int cloudCount = this.cloudGroup.GetComponentsInChildren<Cloud>().Length;

        // At most one cloud spawns per call, and only after cloudSpawnInterval has passed on the
        // machine clock since the last spawn.
        if ( this.enableClouds && cloudCount < this.maxClouds && (absoluteTime - Weather.s_LastCloudSpawnTime) > this.cloudSpawnInterval )
        {
            // spawn cloud
            GenerateClouds( 1 );
			Weather.s_LastCloudSpawnTime = absoluteTime;
        }
    }

    public void SetNightTintColor()
    {
		// The tint alpha is half the fade. While day turns to night it rises from 0 to 0.5 with
		// blendAmt, and while night turns to day it falls from 0.5 to 0. For example, a blendAmt
		// of 0.4 gives 0.2 in phase 0 and 0.3 in phase 1.
		float a = this.phase == 0 ? this.blendAmt : (1f - this.blendAmt);
        Color c = this.nightTintPanel.color;
        c.a = a * 0.5f;
        this.nightTintPanel.color = c;
    }
}
