/// <summary>
/// Serializable holder for one float array read under the key normal.
/// </summary>
[System.Serializable]
public class LevelBallJSON
{
    public float[] normal;
}
