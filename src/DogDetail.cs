/*
 * Fills a dog's detail panel from one Dog and turns its button taps into game actions. InitWithDog
 * must run first, because it stores the dog that HandleButtonTap, Sell, UpdateName and EditName
 * all act on. It then sets the labels, gender icon, health and hunger bars with red or green
 * fills, and which command and medicine buttons can be pressed. HandleButtonTap picks an action by
 * string key and then hides the panel, and selling asks for confirmation before it removes and
 * destroys the dog. EditName shows the name field, and UpdateName copies its text back, hides it
 * and saves the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class DogDetail : MonoBehaviour
{
    public Image genderIcon;
    public Text nameLabel;
    public InputField nameField;
    public Text birthLabel;
    public Text typeLabel;
    public Text textLabel;
    public Slider healthSlider;
    public Slider hungerSlider;
    public Sprite redFillSprite;
    public Sprite greenFillSprite;

    public Button sitButton;
    public Button sheepButton;
    public Button wolfButton;
    public Button sellButton;
    public Button feedButton;
    public Button medicineButton;

    public Sprite femaleSprite;
    public Sprite maleSprite;

    /// <summary>
    /// Set by InitWithDog and read by every other method, so it stays null until InitWithDog has
    /// run.
    /// </summary>
    public Dog dog;  

    public void InitWithDog(Dog _dog)
    {
        dog = _dog;

        DogTypeDefinition dogType = GameManager.Instance.GetDogDefinition(dog.typeID);
        string ageString = dog.isBaby ? "Baby" : "Adult";
        string typeString = dogType.name;
        typeLabel.text = ageString + " " + typeString;

        nameLabel.text = dog._name;
        birthLabel.text = "Born: " + dog._birthDate;
        if (dog.gender == SheepGender.Gender_Male)
        {
            genderIcon.sprite = maleSprite;
        }
        else {
            genderIcon.sprite = femaleSprite;
        }

        // Health
        float dogHealth = dog.health / 100f;

        // Health is divided by 100 before it reaches the slider. For health 25 the value is 0.25,
        // which is under 0.3, so the fill turns red; health 30 gives exactly 0.3 and stays green.
        healthSlider.value = dogHealth;
        if (dogHealth < 0.3f)
        {
            healthSlider.fillRect.GetComponent<Image>().sprite = redFillSprite;
        }
        else {
            healthSlider.fillRect.GetComponent<Image>().sprite = greenFillSprite;
        }

        // Hunger
        float dogHunger = dog.hunger / 100f;
        hungerSlider.value = dogHunger;
        // Hunger is read the other way round, where a high value is bad. Hunger 70 (0.7 after
        // scaling) or more gives the red fill, and 69 stays green.
        if (dogHunger >= 0.7f)
        {
            hungerSlider.fillRect.GetComponent<Image>().sprite = redFillSprite;
        }
        else {
            hungerSlider.fillRect.GetComponent<Image>().sprite = greenFillSprite;
        }

        // Commands
        sitButton.interactable = false;
        sheepButton.interactable = false;
        wolfButton.interactable = false;

        // All three command buttons are disabled first and then unlock cumulatively. Level 1
        // enables sit, level 2 adds sheep, level 3 or above enables all three, and level 0 or
        // below leaves them all off.
        if (dog.trainingLevel >= 1)
        {   
            sitButton.interactable = true;
        }

        if (dog.trainingLevel >= 2)
        {
            sheepButton.interactable = true;
        }

        if (dog.trainingLevel >= 3)
        {
            wolfButton.interactable = true;
        }

        // Cure button
        if (dog.isSick)
        {
            // Medicine can be used only while the dog is sick.
            medicineButton.interactable = true;
        }
        else
        {
            medicineButton.interactable = false;
        }
    }

    /// <summary>
    /// Keys are matched exactly, and an unknown key runs no action but still hides the panel. For
    /// "sell", Sell only opens a confirmation, so the panel is hidden before the player answers;
    /// the confirm callback hides it again.
    /// </summary>
    public void HandleButtonTap(string button)
    {
        if (button == "sell")
        {
            Sell();
        }
        else if (button == "cure")
        {
            dog.Cure();
        }
        else if (button == "feed")
        {
            Game.Instance.FeedDog(dog);
        }
        else if (button == "sit")
        {
            dog.Sit();
        }
        else if (button == "sheep")
        {
            dog.FindLostSheep();
        }
        else if (button == "wolf")
        {
            dog.ChaseWolf();
        }

        HUD.Instance.HideDogDetailView();
    }

    public void Sell()
    {
        // Confirm selling dog and awarding cash
        int dogValue = dog.GetValue();
        // A sick dog cannot be sold, and this message has no callbacks, so nothing else happens.
        if (dog.isSick)
        {
            GameManager.ShowCustomMessage ("You can't sell a sick dog", null, null);
        }
        else {

            // The value is read once, before the prompt, so the cash awarded and the quest
            // progress use the price shown to the player.
            GameManager.ShowCustomMessage(
                "Are you sure you want to sell this dog for $" + dogValue.ToString() + "?",
                () => {
                
                    // The dog is removed from the game before its GameObject is destroyed. The
                    // cancel callback does nothing and leaves the dog in place.
                    Game.Instance.RemoveDog(dog);

                    AudioManager.GetInstance().PlaySound("12_sellingConfirm");
                    PlayerInfo.Instance.AddCash(dogValue);
                    QuestManager.Instance.Notify(QuestManager.QuestRequireType.QuestRequirement_EarnMoney, 0, dogValue);
                    Destroy(dog.gameObject);
                    HUD.Instance.HideDogDetailView();
                },
                () => {}
            );
        }
    }

    public void UpdateName() {
        // The field text is taken as it is, including empty text, and the game is saved at once.
        dog._name = nameField.text;
        nameLabel.text = dog._name;
        nameField.gameObject.SetActive(false);

        GameManager.Instance.SaveGame();
    }

    /// <summary>
    /// Shows the field pre-filled with the current name; nothing changes or is saved until
    /// UpdateName runs.
    /// </summary>
    public void EditName() {
        nameField.gameObject.SetActive(true);
        nameField.text = dog._name;
    }

}
