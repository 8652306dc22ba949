/// <summary>
/// Save record holding only a fridge's pending count of unpowered ticks.
/// </summary>
public class FridgeES2
{
    public int howManyUpdatesWithoutElectricity;

    public FridgeES2()
    {

    }

    public FridgeES2(Fridge fridge)
    {
        this.howManyUpdatesWithoutElectricity = fridge.HowManyUpdatesWithoutElectricity;
    }
}
