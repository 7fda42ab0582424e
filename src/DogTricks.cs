/// <summary>
/// A dog's tricks in the order it learns them: training level n knows tricks 1..n.
/// </summary>
public enum DogTricks {
	DogTrick_Sit = 1,
	DogTrick_FindLostSheep = 2,
	DogTrick_ChaseWolf = 3,
	DogTrick_None = 4
}
