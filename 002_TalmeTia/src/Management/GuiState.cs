// This is a simple state base class that game states (such as the ingame state, the main menu state, etc.
// can inherit from for convenience).

namespace TalmeTia.Management
{
	public class GuiState
	{
		public enum TransitionState { Inactive, Entering, Updating, Leaving, NumberOf }
		
		public const float DefaultTransitionTime = 0.5f;

        public string Name { get; private set; }

        protected GuiManager GuiManager { get; private set; }
		
		public GuiStateTransition[] Transitions { get; set; }
		public TransitionState CurrentTransitionState { get; set; }
		
		public GuiStateTransition CurrentTransition { get { return Transitions[(int)CurrentTransitionState]; } }
		
		#region Constructor
		protected GuiState(GuiManager guiManager, string name)
		{
			GuiManager = guiManager;
			Name = name;
			Transitions = new GuiStateTransition[(int)TransitionState.NumberOf];
			
			SetupTransition(DefaultTransitionTime, true, false);
		}
		#endregion
		
		
		public void SetupTransition(float time, bool fade, bool slide = false)
		{
			// Setup the enter transition
			Transitions[(int)TransitionState.Entering] = new GuiStateTransition {
				TransitionTime 	= time,
				StartOpacity 	= fade ? 0.0f : 1.0f,
				EndOpacity 		= 1.0f,
				StartOffset 	= slide ? 512.0f : 0.0f,
				EndOffset 		= 0.0f
			};
			
			// Setup the leave transition
			Transitions[(int)TransitionState.Leaving] = new GuiStateTransition {
				TransitionTime 	= time,
				StartOpacity 	= 1.0f,
				EndOpacity 		= fade ? 0.0f : 1.0f,
				StartOffset 	= 0.0f,
				EndOffset 		= slide ? 512.0f : 0.0f
			};
		}

		public void SetupNoTransition()
		{
			for (int i=0; i<(int)TransitionState.NumberOf; ++i) {
				Transitions[i] = null;
			}
		}


		// States are instances with virtual functions rather than an enum to make this easily extendible
		
		public virtual void OnBeginEnterState()
		{
		}
		
		public virtual void OnEndEnterState()
		{
		}

		public virtual void OnBeginLeaveState()
		{
		}

		public virtual void OnEndLeaveState()
		{
		}

		public virtual void Update()
		{
		}
	}
}
