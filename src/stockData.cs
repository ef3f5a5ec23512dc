/// <summary>
/// A limited shares offer from the static data.
/// </summary>
public class stockData
{
	public int id;
	public string name;
	public int startTime;
	public int timeLenght;
	public int price;
	public int gems;
	public int gold;
	public int goldTaxHour;
	public int magicDust;
	public int heroCount;
	public int heroPrimaryStatMin;
	public int heroPrimaryStatMax;
	public int heroSecondaryStatMin;
	public int heroSecondaryStatMax;
	public int heroUnitRarenessId;
	public int heroLevel;
}
