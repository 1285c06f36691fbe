using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// In-game UI variant whose overrides all do nothing. Start is overridden too, so the base Start
/// never runs.
/// </summary>
public class DummyInGameUI : InGameUI
{


    public override void InitializeGods(List<GameObject> godAnimatorPrefabs)
    {
        //do nothing
    }


    public override void SetCircleProgress(float progress)
    {
        //do nothing
    }


    protected override void Start()
    {
        //do nothing
    }


    public override void ToggleCircle(bool isIn)
    {
        //do nothing
    }


    public override void UpdateTimer(float totalTime, float timeLeft)
    {
        //do nothing
    }

    public override void MakeDummy()
    {
        //do nothing
    }




}
