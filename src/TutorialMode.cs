/*
 * Unity component whose Start callback runs no code when Unity invokes it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialMode : MonoBehaviour
{
    void Start() {}
}
