/*
 * Shows its image only while the save holds a valid board for Id. The check is repeated each time
 * it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveIndicator : MonoBehaviour 
{
	public GameModeId Id;
	public Image Indicator;

	private void OnEnable()
	{
		Indicator.enabled = Globals.SaveGame.HasValidData(Id);
	}
}
