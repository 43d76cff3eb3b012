using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// A reward card: the amount and what it is.
    /// </summary>
    public class RewardCardItem : MonoBehaviour
    {
        public Text ValueField;
        public Text RewardDescriptionText;
        public GameObject CardBack;
        public GameObject CardFront;

        /// <summary>
        /// Turns the card face up after the delay.
        /// </summary>
        public void FlipCard(float delay)
        {
            StartCoroutine(Flip(delay));
        }

        IEnumerator Flip(float delay)
        {
            yield return new WaitForSeconds(delay);
            CardBack.SetActive(false);
            CardFront.SetActive(true);
            transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0f), 0.3f);
        }

        /// <summary>
        /// Creates a card from the prefab under the container.
        /// </summary>
        public static RewardCardItem Create(RewardCardItem prefab, Transform container, string value, string description)
        {
            RewardCardItem card = Instantiate(prefab.gameObject).GetComponent<RewardCardItem>();
            card.transform.SetParent(container, false);
            card.ValueField.text = value;
            card.RewardDescriptionText.text = description;
            card.gameObject.SetActive(true);
            return card;
        }

        public static void Clear(Transform container)
        {
            for (int i = 0; i < container.childCount; i++)
                Destroy(container.GetChild(i).gameObject);
        }
    }
}
