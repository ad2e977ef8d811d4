/*
 * Serializable record of the next tutorial stage type to load.
 */
using System;

namespace Syriren.Simulation.GameData
{
  [Serializable]
  public class TutorialData
  {
    // kept by name, since a Type does not serialize
    private string _currentTutorialStage;

    /// <summary>
    /// Which stage should we load.
    /// </summary>
    public Type CurrentTutorialStage
    {
      get { return _currentTutorialStage == null ? null : Type.GetType(_currentTutorialStage); }
      set { _currentTutorialStage = value == null ? null : value.FullName; }
    }


    public TutorialData()
    {
      // Starts new instances at TutorialStart rather than null.
      Reset();
    }

    public void Reset()
    {
      CurrentTutorialStage = typeof(Syriren.GUI.Tutorials.TutorialStart);
    }
  }
}
