/// <summary>
/// When the queue runs dry, tells the parent TrailerChanger's shredder printer panel that printing
/// has ended.
/// </summary>
public class CraftingQueueShredderPrinter : CraftingQueueCustomDevice
{
    protected override void OnEndStartNext()
    {
        GetComponentInParent<TrailerChanger>()._shredder.shredderPrinterPanel.EndPrintingQueue();
    }
}
