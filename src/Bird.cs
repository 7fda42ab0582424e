/*
 * Moves a bird in a straight line at a fixed velocity each frame, choosing an up or down animation
 * and a facing from that velocity. StartFlying picks both; SetDirection updates the Animator's
 * downwards flag only when the direction changes.
 */
using UnityEngine;

public class Bird : MonoBehaviour
{
	public enum FlyDirection
	{
		Fly_Downwards,
		Fly_Upwards,
	};

	public FlyDirection currentDir;
	public Vector3 velocity;
	public bool flipHorizontal;

	public void SetDirection(FlyDirection dir)
	{
		if (currentDir != dir)
		{
			currentDir = dir;
			GetComponent<Animator>().SetBool("downwards", dir == FlyDirection.Fly_Downwards);
		}
	}

	public void SetPosition(Vector3 pos)
	{
		transform.position = pos;
	}

	public void StartFlying(Vector3 vel)
	{
		velocity = vel;
		// Moving left never flips and moving right flips; (3, -2) reaches the last branch,
		// downwards and flipped, and (0, 5) the second, upwards and unflipped.
		if (velocity.x <= 0 && velocity.y <= 0)
		{
			SetDirection(FlyDirection.Fly_Downwards);
			flipHorizontal = false;
		}
		else if (velocity.x <= 0 && velocity.y > 0)
		{
			SetDirection(FlyDirection.Fly_Upwards);
			flipHorizontal = false;
		}
		else if (velocity.x >= 0 && velocity.y >= 0)
		{
			SetDirection(FlyDirection.Fly_Upwards);
			flipHorizontal = true;
		}
		else if (velocity.x >= 0 && velocity.y <= 0)
		{
			SetDirection(FlyDirection.Fly_Downwards);
			flipHorizontal = true;
		}

		// The flip sets the sign of the scale, so each call faces the bird the way of its velocity.
		Vector3 scale = transform.localScale;
		scale.x = flipHorizontal ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		transform.localScale = scale;
	}

	void Update()
	{
		Vector3 pos = transform.position;
		// Scaling by deltaTime makes the speed per second, whatever the frame rate.
		pos += velocity * Time.deltaTime;
		transform.position = pos;
	}
}
