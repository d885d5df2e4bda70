using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blinks its Graphic by turning it on and off every interval seconds.
/// </summary>
[RequireComponent(typeof(Graphic))]
public class Blink : MonoBehaviour
{
    [SerializeField]
    private float interval = 0.5f;

    private float elapsed;

    /// <summary>
    /// Restarts the blink from the given number of elapsed intervals, shown.
    /// </summary>
    public void Reset(int step)
    {
        elapsed = step * interval;
        GetComponent<Graphic>().enabled = true;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        GetComponent<Graphic>().enabled = ((int)(elapsed / interval)) % 2 == 0;
    }
}
