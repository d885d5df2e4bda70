/// <summary>
/// The three reels of the lottery, in the order they stop.
/// </summary>
public enum LotteryStep
{
    Left,
    Middle,
    Right
}
