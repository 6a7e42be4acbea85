using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows what a removed shape gave, e.g. "+20", over the shape's blocks for ShowTime seconds.
/// </summary>
public class ShapeScoreDisplay : MonoBehaviour
{
	public TextMeshProUGUI Text;
	public float ShowTime;

	public void OnShapeGaveScore(Shape shape, float score)
	{
		var center = Vector3.zero;
		foreach (var block in shape.Blocks)
			center += block.transform.position;
		Text.transform.position = center / shape.Blocks.Count;
		Text.text = "+" + score;
		Text.gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(Hide());
	}

	IEnumerator Hide()
	{
		yield return new WaitForSeconds(ShowTime);
		Text.gameObject.SetActive(false);
	}
}
