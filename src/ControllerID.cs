/// <summary>
/// P1..P4 must stay 1..4: ControllerInputManager casts its pad counter, which starts at 1.
/// </summary>
public enum ControllerID
{
    Any = 0,
    P1 = 1,
    P2 = 2,
    P3 = 3,
    P4 = 4,
    KB = 5
}
