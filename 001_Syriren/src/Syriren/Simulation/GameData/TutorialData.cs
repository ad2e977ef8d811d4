/*
 * Serializable record of the next tutorial stage type to load.
 */
using System;

namespace Syriren.Simulation.GameData
{
  [Serializable]
  public class TutorialData
  {
    /// <summary>
    /// Which stage should we load.
    /// </summary>
    public Type CurrentTutorialStage { get; set; }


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
