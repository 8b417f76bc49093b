/*
 * Shows up to three stars and a damage percentage; init must run first, because it caches the
 * children and hides every star.
 */
using TMPro;

using UnityEngine;

public class EndDialogDamage : MonoBehaviour
{
    TextMeshProUGUI _text;
    Transform _star1;
    Transform _star2;
    Transform _star3;

	public void init()
    {
        _text = transform.Find("Text/Text").GetComponent<TextMeshProUGUI>();
        
        _star1 = transform.Find("StarsCounter/Star01");
        _star1.gameObject.SetActive(false);

        _star2 = transform.Find("StarsCounter/Star02");
        _star2.gameObject.SetActive(false);

        _star3 = transform.Find("StarsCounter/Star03");
        _star3.gameObject.SetActive(false);


    }
    public void updateData(int stars, float percentageDestroyed)
    {
        updateStars(stars);
        updatePercentageDestroyed(percentageDestroyed);
    }

    /// <summary>
    /// Stars are only switched on, never off. For example, 2 shows Star01 and Star02, and a later 1
    /// leaves both on.
    /// </summary>
    public void updateStars(int stars)
    {
        
        if (stars >= 1)
        {
          _star1.gameObject.SetActive(true);
        }
        if (stars >= 2) { 

            _star2.gameObject.SetActive(true);
        }
        if (stars >= 3) { 
            _star3.gameObject.SetActive(true);
        }
    }

    public void updatePercentageDestroyed(float percentageDestroyed)
    {
        // Takes a 0 to 1 fraction and shows it as a rounded percentage with at least two digits.
        // For example, 0.456 shows "46 % DAMAGE", 0.05 shows "05 % DAMAGE", and 1.0 shows "100 %
        // DAMAGE".
        _text.text = (percentageDestroyed*100).ToString("00.") + " % DAMAGE";
    }
    
}
