/// <summary>
/// Describes one pot motion: a value pair per axis whose difference PotMove covers each leg,
/// whether legs snap back or reverse, and the frames per leg (180 by default).
/// </summary>
public sealed class PotStage
{
    // X Y Z
    public float _x0;
    public float _y0;
    public float _z0;
    public float _x1;
    public float _y1;
    public float _z1;
    public bool _isOneWay { get; set; }
    public int _fps { get; set; }
    public PotStage(bool isOneWay, float x0, float x1, float y0 = 0, float y1 = 0, float z0 = 0, float z1 = 0, int fps = 180)
    {
        _isOneWay = isOneWay;
        _x0 = x0;
        _y0 = y0;
        _z0 = z0;
        _x1 = x1;
        _y1 = y1;
        _z1 = z1;
        _fps = fps;
    }
}
