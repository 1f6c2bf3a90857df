using System;

[Serializable]
public class FreeChestData {
    // Serialized
    /// <summary>
    /// Prefer use GetRemainingTime
    /// </summary>
    public double openTime;
    public bool isOpened;

    public FreeChestData(double openTime)
    {
        this.openTime = openTime;
    }
    /// <summary>
    /// Remaining time in miliseconds
    /// </summary>
    public double GetRemainingTime(){
        // Turns negative once openTime has passed. Both values are in milliseconds, so this relies
        // on getSystemTimestamp using the same unit.
        return this.openTime - Utils.getSystemTimestamp(); //Miliseconds
    }
}
