using UnityEngine;
using System.Collections;

/// <summary>
/// Carousel of ten hero cards that rolls on its own and, after a premium purchase, spins to stop on
/// the won hero.
/// </summary>
public class PremiumHeroPrizeController : MonoBehaviour {
    private const int HERO_SPACING = 60;
    public GameObject heroUnlockWindow;         //окно открытия карт после покупки
  
    public RectTransform[] heroes;

    public PrimeHeroCard[] heroCards;

    private RectTransform lastHero;
    private bool isInited=false;

    public float moveSpeed = 3;                //скорость передвижения карты в startprizescroll()
    public float endPoint = -450;              //точка удаления 
    public float fadeSpeed = 60;              //скорость замедления карты в startScrollPrize()
    /// <summary>
    /// Per price tier, row index - 1: column 0 is the value for the primary stat, column 1 for the
    /// others.
    /// </summary>
    public static int[,] statValue =        //используемые цифры в статистике (при необходимости можно перенастроить 
                                new int[,] {{150 , 100 },
                                            {300 , 150 },
                                            {500 , 250 },
                                            {1250 , 625}};  
    private int curIndex = 9;                       //порядковый класс, как пример, месныи выше на сцене
    /// <summary>
    /// Maps hero type 0 to 4 to scene card indexes: the male list for gender 1, the female one for
    /// any other gender.
    /// </summary>
    private int[] heroMaleSceneIndexes = new int[]{7,4,6,0,3};
    private int[] heroFemaleSceneIndexes = new int[]{9,2,1,8,5};



    float calculateNewX(float heroWidth) {            //нахождение следующего местоположения
        // Same as the chest carousel plus a 60-unit gap; e.g. last at 300, 200 wide, new one 200
        // wide: 300 + 100 + 100 + 60 = 560.
        return lastHero.localPosition.x + lastHero.rect.width / 2 + heroWidth / 2 + HERO_SPACING;
    }

    /// <summary>
    /// Moves all cards toward endPos and recycles any past endPoint to the end of the row. Returns
    /// true only when the recycled card is choosenIndex, which counts laps in prizeScroll.
    /// </summary>
    bool movingToPos(float endPos, float speed, int choosenIndex = 0) {       //задание движения как при пропуске так и при выборе
        for (int i = 0; i < heroes.Length; i++) {
            heroes[i].localPosition = new Vector3(Mathf.MoveTowards(heroes[i].localPosition.x, endPos, speed * Time.deltaTime), 0, 0);
        }
        for (int i = 0; i < heroes.Length; i++) {
            if (heroes[i].localPosition.x <= endPoint)
            {                                
                heroes[i].localPosition = new Vector3(calculateNewX(heroes[i].rect.width), 0);
                lastHero = heroes[i];
                if (choosenIndex == i) {                                   //Если это функция выбора, выполняется останавливается 
                    return true;                                            //при нахождении нужного класса
                }
            }
        }
        return false;            
    }



    #region scroll method when we do not choose
    /// <summary>
    /// Picks the leftmost card still right of 0 as current and the rightmost as last; the attribute
    /// cards are filled only on the first call.
    /// </summary>
    public void startScroll() {
        lastHero = heroes[0];
        for (int i = 0; i < heroes.Length; i++) {
            if (heroes[i].localPosition.x > 0) {
                if (heroes[i].localPosition.x < heroes[curIndex].localPosition.x) {
                    curIndex = i;
                }
            }
            if (heroes[i].localPosition.x > lastHero.localPosition.x) {
                lastHero = heroes[i];
            }
        }
        
        if (!isInited) {
            isInited = true;
            updateCards(indexToType(curIndex));
        }


        // Stops a running prize spin or earlier loop so only one coroutine moves the cards.
        StopAllCoroutines();
        StartCoroutine(scrollHeroes());
    }
    
    /// <summary>
    /// Each time the current card crosses 0, shows its stats, steps to the next card and pauses 2
    /// s.
    /// </summary>
    IEnumerator scrollHeroes() {                         //едет пока не догонит крайнего касания первой карты
        while (true) {
         while (heroes[curIndex].localPosition.x > 0) {     
            movingToPos(endPoint,moveSpeed, 0);
            yield return null;
         }
         updateCards(indexToType(curIndex));
         curIndex = (curIndex == (heroes.Length-1)?0:curIndex+1);
         yield return new WaitForSeconds(2);
         }
    }       
    #endregion

    #region scroll with prize
    public void startPrizeScroll(Hero hero) {                //запуск prizeScroll()
        StopAllCoroutines();
        StartCoroutine(prizeScroll(hero));
    }

    /// <summary>
    /// Speeds up until the prize card has been recycled twice, then slows toward 30 until it
    /// crosses 0, then shows the card after 1 s.
    /// </summary>
    IEnumerator prizeScroll(Hero hero) {
        int prizeIndex = heroSceneIndex((int)hero.Gender, (int)hero.BasicType - 1);
        int rounds = 2;                                           //количество передвижений с полученным индексом
        openCloseWindow(true, null, 0);
        float currentSpeed = moveSpeed;                         //устанавливается значения для создания эффекта ускорения 
        float speedTarget = moveSpeed + 500;                    //и затем замедление
        while (rounds != 0) {                                    //цикл проходится по количеству раундов 
            if (movingToPos(endPoint, currentSpeed, prizeIndex)) {
                rounds--;
            }
            // Raises the spin's own speed by up to 400 per second toward the start speed + 500;
            // moveSpeed of the idle roll is left as it is.
            currentSpeed = Mathf.MoveTowards(currentSpeed, speedTarget, 400 * Time.deltaTime);
            yield return null;
        }
        
        while (heroes[prizeIndex].localPosition.x > 0) {        //цикл будет идти пока приз не выйдет за 0 по Х
            movingToPos(endPoint, currentSpeed, 0);
            currentSpeed = Mathf.MoveTowards(currentSpeed, 30, fadeSpeed*Time.deltaTime);
            yield return null;
        }
        curIndex = prizeIndex;
        updateCards(indexToType(prizeIndex));

        yield return new WaitForSeconds(1);
        openCloseWindow(true, hero, prizeIndex); 
    }      
    #endregion

    public void closeButton() { //закрытие окна открытия карты
        openCloseWindow(false, null, 0);
    }

    /// <summary>
    /// Opens or closes the unlock window; closing restarts the idle roll.
    /// </summary>
    private void openCloseWindow(bool isOpen,Hero hero=null, int cardIndex = 0) {
        if (heroUnlockWindow.activeInHierarchy != isOpen) {
            heroUnlockWindow.SetActive(isOpen);
        }
        if (isOpen && hero != null) {                   //окно открыто + видим карты что получил
            heroUnlockWindow.GetComponent<ChestAnimController>().setCurCard(cardIndex, hero);
        }else if(!isOpen){                              //окно закрылось, запуск обычной крутилки
            startScroll();
        }
    }

    private void updateCards(int index) {
        foreach (PrimeHeroCard card in heroCards) {
            card.updateAttributes(index);
        }
    }

    private int heroSceneIndex(int gender, int type) {
        return (gender == 1 ? heroMaleSceneIndexes[type] : heroFemaleSceneIndexes[type]);           //устанавливает порядковый класс для тренировки
    }

    /// <summary>
    /// Scene card index to hero type 1 to 5; any other index gives 0.
    /// </summary>
    private int indexToType(int index) {
        int type = 0;
        switch (index) {
            case 7: case 9: type = 1;break;
            case 2: case 4: type = 2; break;
            case 1: case 6: type = 3; break;
            case 0: case 8: type = 4; break;
            case 3: case 5: type = 5; break;
        }
        return type;
    }
}
