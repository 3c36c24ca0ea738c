/// <summary>
/// Fills a record from five columns in declared order, with exchange_id and currency_type parsed as
/// integers. The private index field is the column cursor and is used only by the constructor.
/// </summary>
public class ZenvalorExchangeData
{
    public int exchange_id { get; private set; }

    public string name { get; private set; }

    public string description { get; private set; }

    public int currency_type { get; private set; }

    public string logo_image { get; private set; }

    public ZenvalorExchangeData(string[] columns)
    {
        this.exchange_id = int.Parse(columns[this.index++]);
        this.name = columns[this.index++];
        this.description = columns[this.index++];
        this.currency_type = int.Parse(columns[this.index++]);
        this.logo_image = columns[this.index++];
    }

    private int index;
}
