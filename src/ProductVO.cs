/*
 * ProductVO holds one shop product. parseNode fills its counts, package name and hourly gold tax
 * from a server JSON node and then derives its type, and SetPriceAndCurrency later adds the
 * store's localized price and currency code. Values sit in obscured fields, and the properties
 * convert them back to plain values. ProductVOType holds the three type constants.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using SimpleJSON;

/// <summary>
/// Класс для хранения данных OneProduct для магазинов, заполняется из ответа сервера.
/// </summary>
public class ProductVO
{
    private ObscuredInt _id;
    private ObscuredInt _gems;
    private ObscuredInt _type;
    private ObscuredInt _gold;
    private ObscuredInt _trainingPoint;
    private ObscuredInt _magicDust;
    private ObscuredInt _questPoints;
    public ObscuredInt GoldTaxHour;
    private ObscuredString _price;
    private ObscuredString _packageName;
    private string _currency;

    //Empty constructor to use when parsing data from server
    public ProductVO()
    { }

    //This constructor we are using to create apple/android page buttons
    public ProductVO(string package_name)
    {
        // Only the package name is set here; the counts keep their defaults and CheckType is not
        // run.
        _packageName = package_name;
    }


    public void parseNode(JSONNode node)
    {
        _id = node["id"].AsInt;
        _gems = node["gems"].AsInt;
        _gold = node["gold"].AsInt;
        _trainingPoint = node["training_points"].AsInt;
        _questPoints = node["quest_points"].AsInt;
        _magicDust = node["magic_dust"].AsInt;
        // package_id is read as text, unlike the integer fields.
        var value = (string) (node["package_id"]);
        _packageName = value;
        // Kept as a public obscured field, so it has no getter and does not appear in ToString.
        GoldTaxHour = node["gold_tax_hour"].AsInt;
        CheckType();
    }

    public void SetPriceAndCurrency(string price, string currency)
    {
        // Called from ShopController.OnInitialized with the store's localized price string and ISO
        // currency code.
        _price = price;
        _currency = currency;
    }

    private void CheckType()
    {
        // Positive gems and gold give SET, gold alone gives GOLD_PACK, and gems alone give
        // GEM_PACK. For example, gems 0 and gold 500 give GOLD_PACK. If neither is positive, _type
        // is left unchanged.
        if ((ObscuredInt)_gems > 0 && (ObscuredInt) _gold > 0)
        {
            _type = ProductVOType.SET;
        }
        else if ((ObscuredInt) _gold > 0)
        {
            _type = ProductVOType.GOLD_PACK;
        }
        else if ((ObscuredInt) _gems > 0)
        {
            _type = ProductVOType.GEM_PACK;
        }
    }

    override public string ToString()
    {
        string outString = base.ToString() + " packageName " + packageName + " id " + id + " type " + type + " gems " + gems + " gold " + gold + 
            " trainingPoint " + trainingPoint + " questPoints " + questPoints + " magicDust " + magicDust + " price " + price;
        return outString;
    }

    public int id { get { return _id; }}
    public int type { get{ return _type; }}
    public int gems { get { return _gems; }}
    public int gold { get { return _gold; }}
    public int trainingPoint { get { return _trainingPoint; }}
    public int questPoints { get { return _questPoints; }}
    public int magicDust { get { return _magicDust; }}
    public string price { get { return _price; }}
    public string packageName { get { return _packageName; }}
    public string currency { get { return _currency; }}

}

/// <summary>
/// Класс для хранения констант типов продуктов
/// </summary>
public class ProductVOType
{
    /// <summary>
    /// This field has no initializer, so GOLD_PACK is 0.
    /// </summary>
    public static int GOLD_PACK;
    public static int GEM_PACK = 1;
    public static int SET = 2;

}
