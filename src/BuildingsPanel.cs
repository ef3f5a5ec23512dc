/*
 * Refreshes every building card in cardList; BuildingsWindow calls it after updating the slot
 * counts the cards check.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.Examples;

public class BuildingsPanel : MonoBehaviour
{
    public List<BuildingCard> cardList;

    public void UpdateCards()
    {
        foreach (var item in cardList)
        {
            item.UpdateCard();
        }
    }
}
