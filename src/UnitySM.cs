using System.Collections.Generic;
using UnityEngine;

/*
    [ USM - UnitySM ]

1.  On GameObject:
    - Called unitySM.cs
2.  In code:
    - Call unitySM.Begin(_stateMachine) to begin. Begin can also be used to restart the statemachine. Use after adding your links if you've modified the state machine at runtime.
    - Use unitySM.SetState("string name") to change states. Changing state will not take effect until the next Update or LateUpdate loop.
    - Use unitySM.ForceSetState("string name") to immediately set a state. This will force an immediate update to the current state and set the given state to the current one and any updates will occur on the next frame.
    - Use unitySM.GetStateName() to see the current state. Will be empty at the start.
    - Use unitySM.GetLastStateName() to see the last state. Will be empty at the start. Another way to view the change in states would be; use a coroutine from every state's OnEnter, wait until next update or LateUpdate passes then call unitySM.GetStateName();

*/

public delegate bool USMLinkFunc();
public delegate void USMStateFunc();

/// <summary>
/// Holds states keyed by unique name. A change requested with SetState or by a link is applied in
/// LateUpdate. OnUpdate runs every Update.
/// </summary>
public class UnitySM : MonoBehaviour
{
	public bool showDebugLog = false;

	private Dictionary<string, USMState> stateList = new Dictionary<string, USMState>();	//	a state machine consist of a Dictionary of states
	private USMState currentState = null;
	private bool hasBegun = false;
	private bool skipUpdatesUntilNextFrame = false;
	private string nextState = string.Empty;
	private string lastState = string.Empty;

	public USMState CreateState(string name)											//	create a new state. every state in the state machine must have a unique name
	{
		USMState newState = new USMState(name);
		// If the name is empty or already used, the error is logged and the new state is still
		// returned. It is never registered, so its actions and links never run.
		if(newState.GetName() == string.Empty || stateList.ContainsKey(newState.GetName()))
		{
			Debug.Log("UnitySM.AddState() - Error creating USMState " + newState.GetName() + ": every state must have a unique name.");
		}
		else
		{
			stateList.Add(newState.GetName(), newState);
		}
		return newState;
	}

	public USMState GetState(string name)
	{
		// An unknown name throws KeyNotFoundException.
		return stateList[name];
	}

	public void Begin(string beginState)												//	set the current state of a new state machine, enabling performStateUpdate()
	{
		nextState = beginState;
		// If beginState is not registered, hasBegun stays false, and SetState and ForceSetState
		// will log on every call.
		hasBegun = InternalSetState();
	}
	
	public void SetState(string toState)												//	set the state we want to change to. the state will change on the next update and will override any states waiting to change, state change cannot fail because you choose it, also we do not need to return true here because we can't instantly change states
	{
		if(!hasBegun)
		{
			Debug.Log(gameObject.name + " - UnitySM.SetState() - You must call Begin() before using the state machine.");	//	we use gameObject.name because we do not have a state name at this point. SetState will set the current state
		}
		// This replaces any pending request, so the last call before LateUpdate wins.
		nextState = toState;
	}

	public void ForceSetState(string toState)											//	this will force the state machine to set the new state immediately. it will perform updates on the current state until Update or LateUpdate is called from Unity depending on what state it is changing too.
	{
		if(!hasBegun)
		{
			Debug.Log(gameObject.name + " - UnitySM.SetState() - You must call Begin() before using the state machine.");	//	we use gameObject.name because we do not have a state name at this point. SetState will set the current state
		}
		nextState = toState;
		InternalSetState();
		// Stops this frame's LateUpdate from running the new state's OnLateUpdate and links. The
		// flag is cleared at the start of the next Update.
		skipUpdatesUntilNextFrame = true;
	}

	private bool InternalSetState()														//	here we actaully set the state
	{
		if(stateList.ContainsKey(nextState))
		{
			// OnExit runs while currentState is still the old state. lastState is captured before
			// the switch.
			if(currentState != null && currentState.OnExit != null)
			{
				currentState.OnExit();													//	if we defined an OnExit function, perform that first
			}
			if(currentState != null)
			{
				lastState = currentState.GetName();
			}
			currentState = stateList[nextState];										//	change states
			// This is cleared before OnEnter, so a SetState made inside OnEnter is kept for the
			// next LateUpdate.
			nextState = string.Empty;													//	because we have changed states, we have nowhere to go to yet
			
			if(showDebugLog)
			{
				Debug.Log(gameObject.name + " - Entering State: " + currentState.GetName());
			}
			
			if(currentState != null && currentState.OnEnter != null)
			{
				currentState.OnEnter();													//	if we defined an OnEnter function, perform that next
			}
			return true;
		}
		else
		{
			// currentState and nextState are left as they are, so LateUpdate retries this name and
			// logs again every frame until it is registered.
			Debug.Log(gameObject.name + " - UnitySM.InternalSetState() - State not found.  Please add " + nextState + " to the state machine before calling SetState() or Begin().");
			return false;																//	update not successful
		}
	}

	private void Update()																//	Using OnEnter, OnUpdate, OnExit and OnLateUpdate along with SetState() and ForceSetState() controls the entire flow of the state machine. 
	{
		skipUpdatesUntilNextFrame = false;
		if(currentState != null && currentState.OnUpdate != null)
		{
			currentState.OnUpdate();
		}        
	}

	private void LateUpdate()
	{                    	
		if(skipUpdatesUntilNextFrame)
		{
			return;
		}
		if(currentState != null)
		{
			if(currentState.OnLateUpdate != null)
			{
				currentState.OnLateUpdate();											//	perform any onLateUpdate returns
			}		
			string newState = currentState.ProcessLinks();								//	check to see if we need to change states
			if(newState != string.Empty)
			{
				SetState(newState);														//	SetState will not take affect until the next update
			}												
		}
		// This applies a link result or an earlier SetState within this same LateUpdate. The new
		// state's OnUpdate first runs on the next frame.
		if(nextState != string.Empty)
		{																				//	change states, set up the next one
			InternalSetState();															//	update what our current state is and call behaviour
		}
	}

	public string GetStateName()														//	get the current state name
	{
		// Empty until a state has been entered.
		return currentState != null ? currentState.GetName() : string.Empty;
	}

	public string GetLastStateName()													//	get the last state name
	{
		return lastState;
	}
}
