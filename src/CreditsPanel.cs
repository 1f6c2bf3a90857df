/*
 * While enabled, the panel pushes itself onto the window stack and makes the Android back button
 * close it. Disabling it clears that action and pops the stack.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreditsPanel : MonoBehaviour {

    void OnEnable () 
    {
        GameData.Instance.pushWindowOnStack(gameObject);
        GameData.Instance.setAndroidBackButtonAction(
            () => {
                gameObject.SetActive(false);
        });
    }

    void OnDisable () 
    {
        GameData.Instance.setAndroidBackButtonAction(null);
        GameData.Instance.popLastWindowFromStack();
    }
}
