using UnityEngine;

/// <summary>
/// A spinner shown while scores or data load; on a failed load it shows the failure sign instead.
/// </summary>
public class LoadingIcon : MonoBehaviour
{
    public GameObject Spinner;
    public GameObject FailIcon;
    public float RotateSpeed = 360f;

    private bool _loading;

    public void StartLoadingAnimation()
    {
        gameObject.SetActive(true);
        Spinner.SetActive(true);
        FailIcon.SetActive(false);
        _loading = true;
    }

    public void FailLoad()
    {
        _loading = false;
        Spinner.SetActive(false);
        FailIcon.SetActive(true);
    }

    private void Update()
    {
        if (_loading)
            Spinner.transform.Rotate(0f, 0f, -RotateSpeed * Time.deltaTime);
    }
}
