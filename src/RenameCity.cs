using UnityEngine;

/// <summary>
/// The city's rename panel of the stronghold's info: opened with the city's name to edit.
/// </summary>
public class RenameCity : MonoBehaviour
{
    public UIInput nameInput;

    public void SetDetails()
    {
        nameInput.value = CityManager.inst.GetName();
    }

    public void OnCloseBtnPressed()
    {
        gameObject.SetActive(false);
    }
}
