using System;

/// <summary>
/// What a seat allows: which of its four edges a piece may cross and whether pieces may rest in
/// it (deposit). Kept on every GISeat (frame seats and walls) and combined per cell by
/// GUtils.GetSeatProperty.
/// </summary>
[Serializable]
public class GSeatProperty
{
    public bool top = true;
    public bool bottom = true;
    public bool left = true;
    public bool right = true;
    public bool deposit = true;

    public GSeatPass SeatPass
    {
        get
        {
            int pass = 0;
            if (top)
            {
                pass |= (int)GSeatPass.Up;
            }
            if (bottom)
            {
                pass |= (int)GSeatPass.Down;
            }
            if (left)
            {
                pass |= (int)GSeatPass.Left;
            }
            if (right)
            {
                pass |= (int)GSeatPass.Right;
            }
            return (GSeatPass)pass;
        }
    }

    public GSeatProperty Clone()
    {
        return (GSeatProperty)MemberwiseClone();
    }
}
