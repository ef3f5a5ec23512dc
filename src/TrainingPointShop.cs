/*
 * Each time the shop is enabled, fills each training point card from the balance packs, starting
 * at pack id 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TrainingPointShop : MonoBehaviour
{
    public List<TrainingPointCard> CardList = new List<TrainingPointCard>();
    void Start () 
	{
		
	}
    
    void OnEnable()
    {
        UpdateWindow();
    }

    void UpdateWindow()
    {
        int id = 1;
        foreach(TrainingPointCard card in CardList)
        {
            var pack = BalanceController.Instance.getTrainingPack(id);
            if(pack != null)
            {
                card.SetInfo( (int)pack.Points, (int)pack.Price);
                // The id advances only when a pack is found, so after a missing id every remaining
                // card asks for that same id and is left unfilled.
                id++;
            }
        }
    }

    public void Close()
    {
        Interface.Instance.CloseTrainingShop();
    }
}
