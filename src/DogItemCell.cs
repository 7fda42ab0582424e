/*
 * Shows one row in a dog list. InitWithDog stores the dog and fills in the icon, type, gender,
 * health bar, name, sick marker and the tricks the dog knows. Highlight plays a sound, shows the
 * cell's highlight and, through _delegate, tells the owning FairMenu which cell was picked.
 * Deselect only hides the highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class DogItemCell : MonoBehaviour {
	public Image dogIcon;
	public Image statusIcon;
	public Image genderIcon;
	public Image highLight;
	
	public Text tricksLabel;
	public Text nameLabel;
	public Slider healthBar;
	public Text typeLabel;
	public Dog _dog;

	public Sprite femaleIcon;
	public Sprite maleIcon;

    /// <summary>
    /// Expected to carry a FairMenu. If it is null or has none, Highlight only shows this cell's
    /// own highlight.
    /// </summary>
    public GameObject _delegate;

	public void InitWithDog(Dog dog) {
        _dog = dog;

		DogTypeDefinition dogType = GameManager.Instance.GetDogDefinition(dog.typeID);

		// When the type definition is missing, the icon and type label keep whatever they showed
		// before.
		if (null != dogType)
		{
			// Only the bare file name of iconName is kept and then loaded from Resources under
			// Textures, e.g. "art/dogs/collie.png" loads "Textures/collie".
			string fullname = Path.GetFileNameWithoutExtension (dogType.iconName);
			fullname = "Textures/" + fullname;
			dogIcon.sprite = Resources.Load (fullname, typeof(Sprite)) as Sprite;
			typeLabel.text = dogType.name;
		}

		genderIcon.sprite = dog.gender == SheepGender.Gender_Male ? maleIcon : femaleIcon;

		// Update health
		float dogHealth = dog.health / 100f;
		healthBar.value = dogHealth;

		nameLabel.text = dog._name;

		// Status Icon
		if (dog.isSick)
		{
			statusIcon.gameObject.SetActive (true);
		}
		else 
		{
			statusIcon.gameObject.SetActive (false);	
		}

		string tricksString = "Knows: ";
		if (dog.trainingLevel > 0)
		{
			int numTricks = 0;
			// Each level from 1 up to trainingLevel is cast to DogTricks and named through
			// Dog.NameForDogTrick, with comma separators after the first. Level 2 gives "Knows: A,
			// B", the loop stops if a cast hits DogTrick_None, and level 0 leaves just "Knows: ".
			for (int i = 1; i <= dog.trainingLevel; i++)
			{
				DogTricks command = (DogTricks) i;
				if (command == DogTricks.DogTrick_None)
				{
					break;
				}
				string commandString = Dog.NameForDogTrick (command);
				if (numTricks == 0)
				{
					tricksString += commandString;
				}
				else {
					tricksString = tricksString + ", " + commandString;
				}
				numTricks++;
			}
		}
		tricksLabel.text = tricksString;
	}

	public void Highlight() {
        AudioManager.GetInstance().PlayConfirmSound();
        
		highLight.gameObject.SetActive (true);
        if (_delegate != null)
        {
            FairMenu dogMenu = _delegate.GetComponent<FairMenu>();
            if (null != dogMenu)
            {
                // Tell the dog menu that a dog cell has been selected
                dogMenu.Highlight(this.gameObject);
            }
        }
	}

	public void Deselect() {
		highLight.gameObject.SetActive (false);
	}

}
