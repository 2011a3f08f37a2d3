/*
 * Swaps testLabel's font between the first two entries of test when keys 1 and 2 are released, so
 * test needs at least two fonts.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestPerformance : MonoBehaviour
{
    public Font[] test;

    public string testJson;

    public Text testLabel;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            testLabel.font = test[0];
        }

        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            testLabel.font = test[1];
        }
    }
}
