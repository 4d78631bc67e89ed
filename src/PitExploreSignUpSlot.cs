/*
 * Holds one applicant string and writes it to its label whenever SetData is called.
 */
using UnityEngine;

public class PitExploreSignUpSlot : MonoBehaviour {
    [SerializeField] private UILabel _labelApplicant;
    private string _applicant;
    
    public void SetData(string applicant) {
        _applicant = applicant;
        UpdateUI();
    }

    private void UpdateUI() {
        _labelApplicant.text = _applicant;
    }
}
