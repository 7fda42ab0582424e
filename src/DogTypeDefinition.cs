/// <summary>
/// A kind of dog from the definitions (GameManager.GetDogDefinition).
/// </summary>
public class DogTypeDefinition {
	public string name;
	public string iconName;
	public int cash;
}
