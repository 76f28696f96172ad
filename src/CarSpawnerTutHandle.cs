/*
 * Tutorial step that sets the car spawner's IsEnabled to this action's flag, then completes
 * immediately.
 */
using Candlelight;
using Candlelight.UI.Serialization.PropertyValues;
using Mimenia.SDK.Serialization;
using Mimenia.SDK.Tutorial;
using JetBrains.Annotations;

public class CarSpawnerTutHandle : TutorialAction
{
	public const string Name = "CB/CarSpawnerStatus";
	public bool IsEnabled = true;

	protected override void Begin()
	{
		CarSpawner.Instance.IsEnabled = IsEnabled;
		Complete();
	}
}
