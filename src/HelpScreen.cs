/*
 * Shows the current mode's description and loops a demonstration. Every ClosedBlockDelay seconds
 * of real time, ClosedBlock turns between 180 and 90 degrees, and the ClosedBlocks are closed
 * either with a Shape or without one. Waiting on real time keeps the loop running while the
 * first-play help has timeScale at 0.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class HelpScreen : MonoBehaviour {
    public GameObject ClosedBlock;
    public Block[] ClosedBlocks;
    public TextMeshProUGUI ModeDescription;
    public float ClosedBlockDelay;

    private void OnEnable()
    {
        ModeDescription.text = GameMode.Instance.Description;
        ClosedBlock.transform.rotation = Quaternion.Euler(0, 0, 180);
        foreach (var block in ClosedBlocks)
            block.Close();

        StartCoroutine(ClosedBlockRoutine());
    }

    IEnumerator ClosedBlockRoutine()
    {
        // enabled is checked only after each full cycle. Deactivating the GameObject stops the
        // coroutine anyway.
        while (enabled)
        {
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(ClosedBlockDelay));
            ClosedBlock.transform.rotation = Quaternion.Euler(0, 0, 90);
            var shape = new Shape(null, Time.time + ClosedBlockDelay/2);
            foreach (var block in ClosedBlocks)
                block.Close(shape);

            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(ClosedBlockDelay));
            ClosedBlock.transform.rotation = Quaternion.Euler(0, 0, 180);
            foreach (var block in ClosedBlocks)
                block.Close();
        }
    }
}
