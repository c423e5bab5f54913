/// <summary>
/// One contact's id and position; GestureTracker matches contacts across frames by Id.
/// </summary>
internal struct TouchPoint
{
    public int Id;
    public float X;
    public float Y;

    public TouchPoint(int id, float x, float y)
    {
        this.Id = id;
        this.X = x;
        this.Y = y;
    }
}
