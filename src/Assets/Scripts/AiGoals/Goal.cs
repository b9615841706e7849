/*
 * Base component for an AI goal. InitializeGoal stores the owning AI, RefreshGoal does nothing
 * unless overridden, and each subclass reports completion and supplies a coroutine that attempts
 * the goal.
 */
using UnityEngine;
using System.Collections;

public abstract class Goal : MonoBehaviour {
    protected AI _myAI;
    public bool usesAction;

    public virtual void InitializeGoal(AI newAI)
    {
        _myAI = newAI;
    }

    public virtual void RefreshGoal()
    {
    }

    public abstract bool GoalComplete();

    public abstract IEnumerator AttemptGoal();
}
