/// <summary>
/// Plain data record of string identifiers, a price kept as text, an integer amount and a name,
/// with no behaviour.
/// </summary>
public class Product {
    public string Key { get; set; }
    public string Id { get; set; }
    public string Price { get; set; }
    public int Ammount { get; set; }
    public string Name { get; set; }
}
