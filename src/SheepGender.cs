/// <summary>
/// A sheep's gender, saved as 0 for male and 1 for female.
/// </summary>
public enum SheepGender {
	Gender_Male,
	Gender_Female
}
