/// <summary>
/// Which way a sheep faces, with left 0 and right 1.
/// </summary>
public enum SheepFacing {
	Facing_Left = 0,
	Facing_Right = 1
}
