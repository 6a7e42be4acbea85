/*
 * Sets each block image's colour from block messages. Messages 10 and 11 set OpenBgColor. Message
 * 7 fades the colour to ClosedBgColor over the time left until the shape's RemovalTime.
 */
using DG.Tweening;
using Prime31.MessageKit;
using UnityEngine;
using UnityEngine.UI;
public class BlockTweener : MonoBehaviour {
    public Block[] HelperBlocks;
    public Color OpenBgColor;
    public Color ClosedBgColor;
    void Awake() {
        MessageKit<Block>.AddObserver(11, OnOpened);
        MessageKit<Block>.AddObserver(7, OnClosed);
        MessageKit<Block>.AddObserver(10, b => b.BlockImage.color = OpenBgColor);
    }
    void OnOpened(Block block) {
        DOTween.Kill(block.BlockImage);
        block.BlockImage.color = OpenBgColor;
    }
    void OnClosed(Block block) {
        var time = block.Shape.RemovalTime - Time.time;
        // SetId ties the tween to the image, so the Kill call in OnOpened can stop it.
        // SetUpdate(true) makes it ignore the time scale.
        DOTween.To(() => block.BlockImage.color, x => block.BlockImage.color = x, ClosedBgColor, time)
            .SetEase(Ease.OutSine).SetUpdate(true).SetId(block.BlockImage);
    }
}
