using UnityEngine;
using System.Collections;

public class Goal_SkipAction : Goal {

    public override IEnumerator AttemptGoal()
    {
        _myAI.goalStatus = "Attempting SkipAction";

        usesAction = true;

        Debug.LogWarning("AI has gotten to SkipAction goal");

        _myAI.SkipAction();

        yield return null;
    }

    public override bool GoalComplete()
    {
        _myAI.goalStatus = "GoalComplete SkipAction";

        usesAction = true;

        return false;
    }
        
}
