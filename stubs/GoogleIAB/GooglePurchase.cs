// Stand-in for the Google Play billing plug-in's GooglePurchase: only the product id.
public class GooglePurchase
{
    public string productId;

    public GooglePurchase(string productId)
    {
        this.productId = productId;
    }

    public override string ToString()
    {
        return "<GooglePurchase> productId: " + productId;
    }
}
