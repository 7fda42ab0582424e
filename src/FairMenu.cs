/*
 * Drives the town fair building's menu, which has a main view with Best in Show, dog trainer and
 * placeholder cells, a dog picker for training and a sheep picker for the show. Show opens the
 * main view and reads plot 3's building level for the label and the upgrade panel. While enabled,
 * it listens for upgrades so it can refresh that level and close. The dog picker builds one
 * DogItemCell per dog, each pointing back here, so tapping a cell calls Highlight, which stores
 * the selection and prices the next trick. DogTrainButtonTapped charges crystals through the
 * server for costs under 1000, or local cash otherwise, then levels the dog, saves and refreshes
 * the cell.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FairMenu : MonoBehaviour
{
    public Text levelLabel;
    public Text titleLabel;
    public Text descriptionLabel;
    public Text hurryButtonLabel;
    public Text waitLabel;
    public Button hurryButton;

    public Image titleImage;

    public GameObject scrollView;
    public GameObject bestInShowCell;
    public GameObject dogTrainerCell;
    public GameObject bestInShowHighLight;
    public List<GameObject> comingSoonCells;

    public GameObject bestInShowView;
    public UpgradeTownBuilding upgradePanel;

    public GameObject dogTrainingPanel;
    public Text dogTrainingDescription;
    public Button dogTrainButton;

    public Image dogTrainingCostIcon;
    public Text dogTrainingCostLabel;

    public GameObject dogTrainerHighlight;

    public Sprite crystalSprite;
    public Sprite coinSprite;

    public GameObject dogCellPrefab;
    /// <summary>
    /// Cells built by ShowDogPicker. It stays null until the first call, and ClearDogPicker
    /// destroys the cells and starts a new list.
    /// </summary>
    List<GameObject> dogCells;

    public SheepPicker sheepPicker;
    public GameObject sheepPickerView;

    /// <summary>
    /// Cell last reported through Highlight; DogTrainButtonTapped reads it to find the dog to
    /// train.
    /// </summary>
    GameObject _selected;

    /// <summary>
    /// Level of the fair building on plot 3, set by Show and after each upgrade.
    /// </summary>
    int level;

    public void Show()
    {
        gameObject.SetActive(true);
        upgradePanel.gameObject.SetActive(false);
        ShowMainMenu();

        titleLabel.text = "Invite your friends to enter their sheep in your town fair's contests";
        descriptionLabel.text = string.Empty;
        descriptionLabel.gameObject.SetActive(false);

        // Plot 3 is the plot this menu reads, and its building info must hold a "level" entry.
        Dictionary<string, object> buildingInfo = TownInfo.Instance.GetBuildingInfoForPlotID (3);
        level = syUtils.GetAsInt(buildingInfo["level"]);

        levelLabel.text = "Level " + level.ToString();

        // Hidden by the earlier steps of Show and shown again here, tied to plot 3 through Init.
        upgradePanel.gameObject.SetActive(true);
        upgradePanel.Init(3);
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);                
    }

    void OnEnable() 
    {
        // The handler is added on enable and removed on disable, so only an active menu reacts and
        // opening the menu again does not stack handlers.
        UpgradeTownBuilding.OnUpgraded += UpgradeBuilding;
    }

    void OnDisable() 
    {
        UpgradeTownBuilding.OnUpgraded -= UpgradeBuilding;
    }

    void UpgradeBuilding()
    {
        Dictionary<string, object> buildingInfo = TownInfo.Instance.GetBuildingInfoForPlotID (3);
        level = syUtils.GetAsInt(buildingInfo["level"]);

        levelLabel.text = "Level " + level.ToString();
        upgradePanel.Init(3);
        // After an upgrade, the label and panel are refreshed and then the menu closes.
        Dismiss();
    }

    public void ShowMainMenu()
    {
        bestInShowCell.gameObject.SetActive(true);
        dogTrainerCell.gameObject.SetActive(true);
        ClearDogPicker();
        dogTrainingPanel.gameObject.SetActive(false);

        foreach (GameObject view in comingSoonCells)
        {
            view.SetActive(true);
        }
    }

    public void HideMainMenu()
    {
        bestInShowCell.gameObject.SetActive(false);
        dogTrainerCell.gameObject.SetActive(false);

        foreach (GameObject view in comingSoonCells)
        {
            view.SetActive(false);
        }
    }

    public void ShowDogPicker()
    {
        this.HideMainMenu();
        // Old cells are destroyed before the rebuild so reopening does not duplicate them. The
        // list is created here because ClearDogPicker does nothing while it is null.
        ClearDogPicker();

        if (null == dogCells)
        {
            dogCells = new List<GameObject>();
        }

        descriptionLabel.gameObject.SetActive(false);
        upgradePanel.gameObject.SetActive(false);
        dogTrainingPanel.gameObject.SetActive(true);

        dogTrainingCostIcon.gameObject.SetActive(false);
        dogTrainingCostLabel.gameObject.SetActive(false);

        List<GameObject> dogs = Game.Instance._dogs;
        if (dogs.Count > 0)
        {
            dogTrainingDescription.text = "Tap the train button to teach your dog a new trick";
        }
        else {
            dogTrainingDescription.text = "You have no dogs to train!";
        }
        // The train button stays disabled until a cell is highlighted.
        dogTrainButton.interactable = false;

        titleLabel.text = "Choose which dog to train:";

        foreach (GameObject dogGameObject in dogs)
        {
            Dog dog = dogGameObject.GetComponent<Dog>();
            // GameObjects in the dog list without a Dog component get no cell.
            if (null != dog)
            {
                GameObject cell = Instantiate (dogCellPrefab);

                cell.transform.SetParent (scrollView.transform);

                DogItemCell dogCell = cell.GetComponent<DogItemCell> ();
                dogCell.InitWithDog (dog);
                dogCell._delegate = this.gameObject;
                dogCell.transform.localScale = Vector3.one;
                dogCell.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

                dogCells.Add (cell);
            }
        }

    }

    public void ShowSheepPicker()
    {
        this.HideMainMenu();
        descriptionLabel.gameObject.SetActive(false);

        this.sheepPickerView.SetActive(true);
        upgradePanel.gameObject.SetActive(false);
        // A null or empty flock only changes the title; the picker is still shown and updated.
        if (null == Game.Instance._flock || Game.Instance._flock.Count == 0)
        {
            titleLabel.text = "You have no sheep to show!";
        }
        else {
            titleLabel.text = "Choose a sheep to take to the show";
        }

        sheepPicker.gameObject.SetActive(true);
        sheepPicker.UpdateTable();
    }

    /// <summary>
    /// Any cell is stored as the selection, but only a DogItemCell updates the training panel.
    /// </summary>
    public void Highlight(GameObject itemCell)
    {
        _selected = itemCell;

        DogItemCell dogCell = itemCell.GetComponent<DogItemCell>();
        if (null != dogCell)
        {
            dogTrainButton.interactable = true;

            Dog dog = dogCell._dog;

            if (dog.isSick)
            {
                dogTrainButton.interactable = false;
                dogTrainingDescription.text = "Can't train a sick dog";
                return;
            }

            dogTrainingDescription.text = "Tap the train button to teach your dog a new trick";

            // The next level is trainingLevel + 1, and 4 or more means all three tricks are known.
            // Level 2 gives 3 and is priced, while level 3 gives 4 and disables training.
            int currentLevel = dog.trainingLevel + 1;
            if (currentLevel >= 4)
            {
                dogTrainingDescription.text = "This dog has learned everything the trainer has to teach";
                dogTrainButton.interactable = false;
                dogTrainingCostIcon.gameObject.SetActive(false);
                dogTrainingCostLabel.gameObject.SetActive(false);
            }
            else {
                
                dogTrainingCostIcon.gameObject.SetActive(true);
                dogTrainingCostLabel.gameObject.SetActive(true);

                // Update costs
                int trainCost = GameManager.Instance.GetDogTrainCostForLevel (currentLevel);

                if (trainCost > 0)
                {
                    dogTrainingCostLabel.text = trainCost.ToString();

                    // Crystals or Coins

                    if (trainCost < 1000) {
                        dogTrainingCostIcon.sprite = crystalSprite;

                        if (PlayerInfo.GetCrystalCount () >= trainCost)
                        {
                            dogTrainingCostLabel.color = Color.black;
                        } 
                        else {
                            dogTrainingCostLabel.color = Color.red;
                        }

                    } else {

                        dogTrainingCostIcon.sprite = coinSprite;

                        if (PlayerInfo.Instance.cash >= trainCost)
                        {
                            dogTrainingCostLabel.color = Color.black;
                        } 
                        else {
                            dogTrainingCostLabel.color = Color.red;
                        }

                    }

                }
                else {

                    dogTrainButton.interactable = false;
                    dogTrainingCostIcon.gameObject.SetActive(false);
                    dogTrainingCostLabel.gameObject.SetActive(false);

                }

            }



        }
    }

    /// <summary>
    /// Destroys the built cells; with no list yet it does nothing.
    /// </summary>
    void ClearDogPicker()
    {
        if (null != dogCells)
        {
            foreach (GameObject cell in dogCells)
            {
                Destroy (cell);
            }
            dogCells = new List<GameObject> ();
        }
    }

    /// <summary>
    /// Returns quietly if there is no selection, cell or dog. The cost is looked up again from the
    /// dog's current level, not taken from the label.
    /// </summary>
    public void DogTrainButtonTapped() {

        if (null == _selected)
        {
            return;
        }

        DogItemCell dogCell = _selected.GetComponent<DogItemCell>();
        if (null == dogCell)
        {
            return;
        }

        Dog selectedDog = dogCell._dog;

        if (null == selectedDog)
        {
            return;
        }

        var trainingLevel = selectedDog.trainingLevel + 1;

        int trainCost = GameManager.Instance.GetDogTrainCostForLevel (trainingLevel);

        if (trainCost < 1000) {

            if (PlayerInfo.GetCrystalCount () < trainCost) {
                HUD.Instance.ShowNotEnoughCrystalsAlert (null);
                return;
            }
            else {

                // Disable the button until the spend has happened
                dogTrainButton.interactable = false;
                // The button stays disabled while the spend is pending. Both callbacks call the
                // cell's Highlight, which runs Highlight here again and resets the button and
                // costs.
                NetworkManager.Instance.SpendCrystals( 
                    trainCost,
                    () => {
                        AudioManager.GetInstance().PlaySound("17_droppedSpecial");
                        selectedDog.LevelUp();
                        // The trick is named by casting the new level to DogTricks, e.g. a dog
                        // going from level 0 to 1 is told trick 1.
                        var message = selectedDog._name + " has learned the command " + Dog.NameForDogTrick((DogTricks) trainingLevel) + "!";

                        GameManager.ShowCustomMessage (message, null, null);
                        GameManager.Instance.SaveGame ();
                        dogCell.InitWithDog (dogCell._dog);
                        dogCell.Highlight ();
                    },
                    () => {
                        dogCell.Highlight ();
                    }
                );
                return;
            }



        } else {

            if (PlayerInfo.Instance.cash >= trainCost) {

                // Coins are charged locally and at once, without the server round trip the crystal
                // path uses.
                PlayerInfo.Instance.AddCash(-trainCost);

                AudioManager.GetInstance().PlaySound("17_droppedSpecial");
                selectedDog.LevelUp();
                var message = selectedDog._name + " has learned the command " + Dog.NameForDogTrick((DogTricks) trainingLevel) + "!";

                GameManager.ShowCustomMessage (message, null, null);
                GameManager.Instance.SaveGame ();
                dogCell.InitWithDog (dogCell._dog);
                dogCell.Highlight ();

            } 
            else {
                HUD.Instance.ShowNotEnoughCoinsAlert(null);
            }

        }


    }

    /// <summary>
    /// The trainer and Best in Show highlights are exclusive, and each swaps the upgrade panel for
    /// the description.
    /// </summary>
    public void HighlightDogTrainer()
    {
        upgradePanel.gameObject.SetActive(false);
        dogTrainerHighlight.SetActive(true);
        bestInShowHighLight.SetActive(false);
        descriptionLabel.gameObject.SetActive(true);
        descriptionLabel.text = "Visit the Dog Trainer to teach your dog new tricks";
    }

    public void HighLightBestInShow()
    {
        upgradePanel.gameObject.SetActive(false);
        descriptionLabel.gameObject.SetActive(true);
        dogTrainerHighlight.SetActive(false);
        bestInShowHighLight.SetActive(true);
        descriptionLabel.text = "Enter a sheep in the Best in Show Contest. Entrance fee $100";
    }

    /// <summary>
    /// A sheep must first be chosen in the picker; without one, only a message is shown and the
    /// show view stays closed.
    /// </summary>
    public void EnterBestInShow()
    {
        Debug.Log ("Enter Best In Show");

        Sheep selectedSheep = sheepPicker.GetSelectedSheep();
        if (null == selectedSheep)
        {
            // The user didn't pick a sheep
            GameManager.ShowCustomMessage ("Pick a sheep to bring to the show first", null, null);
            return;
        }

        bestInShowView.SetActive(true);
        bestInShowView.GetComponent<BestInShow>().Init(selectedSheep);
    }
}
