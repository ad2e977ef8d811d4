/*
 * Sequences the entry, exit and transitions of GUI states through one first-in-first-out queue of
 * steps. PushState and PopState only enqueue steps; nothing runs until Update. Update carries out
 * queued steps in order until a transition reports it is unfinished, then calls Update on each
 * active state. An unfinished UpdateTransition stays at the head of the queue across frames and
 * holds back every later step, including those of other states.
 */
using System;
using System.Collections.Generic;

namespace TalmeTia.Management
{
	public class GuiStateMachine
	{
		/// <summary>
		/// Shared by all states, so the steps of successive pushes and pops run strictly in the
		/// order they were queued.
		/// </summary>
		private Queue<InternalAction> PendingActions { get; set; }

		/// <summary>
		/// A state is in this list only between its StartUpdating and EndUpdating steps.
		/// </summary>
		private List<GuiState> ActiveStates { get; set; }

		/// <summary>
		/// One queued step. Transition and TransitionState are filled only for StartTransition and
		/// UpdateTransition.
		/// </summary>
		private class InternalAction
		{
			public enum ActionType
			{
				StartTransition,
				UpdateTransition,
				BeginEnterState,
				EndEnterState,
				BeginLeaveState,
				EndLeaveState,
				StartUpdating,
				EndUpdating
			}

			public ActionType Type { get; set; }

			public GuiState State { get; set; }

			public GuiStateTransition Transition { get; set; }

			public GuiState.TransitionState TransitionState { get; set; }
		}

		public GuiStateMachine()
		{
			PendingActions = new Queue<InternalAction>();
			ActiveStates = new List<GuiState>();
		}

		/// <summary>
		/// Adds a state to the state machine, using any entry transition rules and states assigned to it
		/// in the process.
		/// </summary>
		/// <param name="guiState"></param>
		public void PushState(GuiState guiState)
		{
			// Order: begin entering, optional entry transition, end entering, then start updating;
			// the state's own Update is not called until its entry transition has finished.
			PendingActions.Enqueue(new InternalAction() { Type = InternalAction.ActionType.BeginEnterState, State = guiState, Transition = null });

			// The transitions array is indexed by TransitionState cast to int; a null slot skips
			// the transition steps.
			var transition = guiState.Transitions[(int)GuiState.TransitionState.Entering];
			if (transition != null)
			{
				PendingActions.Enqueue(new InternalAction()
				{
					Type = InternalAction.ActionType.StartTransition,
					State = guiState,
					Transition = transition,
					TransitionState = GuiState.TransitionState.Entering
				});
				PendingActions.Enqueue(new InternalAction()
				{
					Type = InternalAction.ActionType.UpdateTransition,
					State = guiState,
					Transition = transition,
					TransitionState = GuiState.TransitionState.Entering
				});
			}

			PendingActions.Enqueue(new InternalAction() { Type = InternalAction.ActionType.EndEnterState, State = guiState, Transition = null });

			PendingActions.Enqueue(new InternalAction() { Type = InternalAction.ActionType.StartUpdating, State = guiState, Transition = null });
		}

		public void PopState(GuiState guiState)
		{
			var transition = guiState.Transitions[(int)GuiState.TransitionState.Leaving];
			// Leaving stops per-frame updates first, then wraps the optional leave transition in
			// the begin and end leave callbacks.
			PendingActions.Enqueue(new InternalAction() { Type = InternalAction.ActionType.EndUpdating, State = guiState, Transition = null });
			PendingActions.Enqueue(new InternalAction() { Type = InternalAction.ActionType.BeginLeaveState, State = guiState, Transition = null });

			if (transition != null)
			{
				PendingActions.Enqueue(new InternalAction()
				{
					Type = InternalAction.ActionType.StartTransition,
					State = guiState,
					Transition = transition,
					TransitionState = GuiState.TransitionState.Leaving
				});
				PendingActions.Enqueue(new InternalAction()
				{
					Type = InternalAction.ActionType.UpdateTransition,
					State = guiState,
					Transition = transition,
					TransitionState = GuiState.TransitionState.Leaving
				});
			}

			PendingActions.Enqueue(new InternalAction() { Type = InternalAction.ActionType.EndLeaveState, State = guiState, Transition = null });
		}

		/// <summary>
		/// Updates the state machine and all the active states within it.
		/// </summary>
		/// <param name="timeDelta">time since last update, in seconds</param>
		public void Update(float timeDelta)
		{
			var keepProcessing = true;

			while (keepProcessing && PendingActions.Count > 0)
			{
				// The head is peeked rather than dequeued so an unfinished transition can stay in
				// place for the next frame.
				var action = PendingActions.Peek();
				switch (action.Type)
				{
					case InternalAction.ActionType.StartUpdating:
						ActiveStates.Add(action.State);
						PendingActions.Dequeue();
						break;
					case InternalAction.ActionType.EndUpdating: 
						ActiveStates.Remove(action.State);
						PendingActions.Dequeue();
						break;
					case InternalAction.ActionType.BeginEnterState:
						action.State.OnBeginEnterState();
						PendingActions.Dequeue();
						break;
					case InternalAction.ActionType.EndEnterState:
						action.State.OnEndEnterState();
						PendingActions.Dequeue();
						break;
					case InternalAction.ActionType.BeginLeaveState:
						action.State.OnBeginLeaveState();
						PendingActions.Dequeue();
						break;
					case InternalAction.ActionType.EndLeaveState:
						action.State.OnEndLeaveState();
						PendingActions.Dequeue();
						break;
					case InternalAction.ActionType.StartTransition:
						// The state reports this transition as running until its update step
						// finishes and resets the value to Inactive.
						action.State.CurrentTransitionState = action.TransitionState;
						action.Transition.StartTransition();
						PendingActions.Dequeue();
						break;
					case InternalAction.ActionType.UpdateTransition:
						// True means the transition has finished. Otherwise the same step is
						// retried on the next Update with that frame's timeDelta.
						if (action.Transition.Update(timeDelta))
						{
							action.State.CurrentTransitionState = GuiState.TransitionState.Inactive;
							PendingActions.Dequeue();
						}
						else
						{
							keepProcessing = false;
						}
						break;
				}
			}

			// update the states individually
			foreach (var state in ActiveStates)
			{
				// Runs even while a transition holds the queue, so states that are already active
				// keep updating during another state's transition.
				state.Update();
			}
		}
	}
}
