using System.Collections.Generic;
using UnityEngine;

internal class USMLink																	//	A link represents a state and a set of logic required to change to that state. It will be up to the logic delegate to validate if the toState may be set as the next state
{																						//	a state machine can have many links, and it will be up to the logic delegate to choose the next state if more then one is valid. The first logic delegate to return true will choose the next state to transition too.
	public string toState;
	public USMLinkFunc logic;
}

/// <summary>
/// Every callback is optional. UnitySM skips null ones.
/// </summary>
public class USMState
{
    public USMStateFunc OnEnter = null;												//	OnEnter, OnExit, OnUpdate and OnLateUpdate set behaviours for every state
	public USMStateFunc OnUpdate = null;
	public USMStateFunc OnLateUpdate = null;
    public USMStateFunc OnExit = null;
    private string name = string.Empty;												//	states have names to identify themselved and link to other states
    private List<USMLink> links = new List<USMLink>(); 							//	each state has their own links for transitioning to the next state

	public USMState(string pName)
	{
		name = pName;
	}
	
	public string GetName()															//	get the name of the current state
	{
		return name;
	}
	
	public void LinkTo(string toState, USMLinkFunc logic)							//	add a link to this state, the first link to pass a true from the logic delegate will set the next state
	{
		// A link without logic is logged and dropped, never added.
		if(logic == null)
		{
			Debug.Log("UnitySM.AddLink() - The delegate 'logic' cannot be null.");
		}
		else
		{
			USMLink newLink = new USMLink();
			// toState is not checked here. An unknown name only shows up when the switch is
			// attempted.
			newLink.toState = toState;
			newLink.logic = logic;
			links.Add(newLink);
		}
	}

	public string ProcessLinks()													//	UnitySM checks what links are validated on every LateUpdate
	{
		// Links are tested in the order they were added. The first true result wins, and the
		// delegates after it are not called that frame. The logic delegates are called on every
		// LateUpdate that is not skipped, even when none passes.
		foreach(USMLink link in links)
		{
			if(link.logic())															//	check each link's logic, if it passes, the first state to pass will be chosen to transition too
			{
				return link.toState;
			}
		}
		return string.Empty;
	}
}
