using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ready-up variant that counts as ready from Awake and ignores all hat, colour and initialization
/// input.
/// </summary>
public class DummyReady : InGameReadyUp
{
    public override void MakeDummy()
    {
        //do nothing
    }


    protected override void Awake()
    {
        //get ready straight away
        ready = true;
    }
    public override void BackHat()
    {
        //do nothing
    }

    public override void BackTeamColor()
    {
        //do nothing
    }

    public override void ForwardHat()
    {
        //do nothing
    }

    public override void ForwardTeamColor()
    {
        //do nothing
    }

    public override void Initialize(LevelCustomizationGroup customizationGroup, int playerID)
    {
        //do nothing
    }

    /// <summary>
    /// Update does nothing, so ready stays true.
    /// </summary>
    protected override void Update()
    {
        //do nothing
    }



}
