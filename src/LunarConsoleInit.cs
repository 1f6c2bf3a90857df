/*
 * Destroys the assigned console object in non-debug builds; debug builds keep it.
 */
using UnityEngine;

public class LunarConsoleInit : MonoBehaviour
{
    public GameObject lunarConsole;

    void Awake()
    {
        if (!Debug.isDebugBuild)
        {
            if (lunarConsole)
            {
                Destroy(lunarConsole);
            }
        }
    }
}
