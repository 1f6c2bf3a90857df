using UnityEngine;
using UnityEngine.UI;

// Class that controls base building popup panel
public class BaseBuildingCompleteNowPanel : MonoBehaviour
{
    public BaseController BaseController;   // Base controller

    public Text MainText;                   // Main text
    public Text ButtonText;                 // Button text
    public Button Button;                   // Button

    void Start()
    {
        
    }

    // Update text
    public void SetMainText(string InText)
    {
        if (MainText != null)
        {
            MainText.text = InText;
        }
    }

    // Set button text
    public void SetButtonText(string InText)
    {
        if (ButtonText != null)
        {
            ButtonText.text = InText;
        }
    }

    // Enable or disable button
    public void SetButtonState(bool StateToSet)
    {
        if (Button != null)
        {
            Button.interactable = StateToSet;
        }
    }

    // Set that we used real money to finish building
    public void CompleteForHcButtonPressed()
    {
        BaseController.CompleteBuildingNow(true);                   // Tell BaseController HC was used

        gameObject.SetActive(false);                                // Disable myself
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
