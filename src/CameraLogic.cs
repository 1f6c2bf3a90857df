/*
 * Drives this object each LateUpdate through whichever logic token SetToken last assigned; with
 * none, it does nothing.
 */
using UnityEngine;

public class CameraLogic : MonoBehaviour
{

    private LogicToken currentToken = null;

    void Start()
    {

    }

    void LateUpdate()
    {
        if (currentToken != null)
        {
            currentToken.Update(gameObject);
        }
    }

    public void SetToken(LogicToken token)
    {
        currentToken = token;
    }
}
