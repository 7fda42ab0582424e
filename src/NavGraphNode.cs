/// <summary>
/// One point of a path on the farm.
/// </summary>
public class NavGraphNode {
}
