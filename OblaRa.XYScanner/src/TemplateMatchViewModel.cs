/*
 * Loads a binary image file into a width, height and float array, then hands that grid to a view
 * titled with the file's base name. Call LoadImageFile before DisplayImage, because DisplayImage
 * does nothing while either dimension is zero. The close command raises Completed, and subscribers
 * are added and removed without locks.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Input;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using JalteVia.View;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

internal class TemplateMatchViewModel : ViewModelBase
{
    private CompletedHandler completed;
    private TemplateMatchView view;

    public event CompletedHandler Completed
    {
        add
        {
            // The compare-exchange loop retries when another thread changed the handler list
            // between the read and the swap, so no concurrent subscription is lost.
            var original = completed;
            CompletedHandler current = original;
            CompletedHandler comparand;
            do
            {
                comparand = current;
                var combined = (CompletedHandler)Delegate.Combine(comparand, value);
                current = Interlocked.CompareExchange(ref completed, combined, comparand);
            } while (current != comparand);
        }
        // This mirrors add; removing a handler that was never subscribed leaves the list
        // unchanged.
        remove
        {
            var original = completed;
            CompletedHandler current = original;
            CompletedHandler comparand;
            do
            {
                comparand = current;
                var reduced = (CompletedHandler)Delegate.Remove(comparand, value);
                current = Interlocked.CompareExchange(ref completed, reduced, comparand);
            } while (current != comparand);
        }
    }

    public TemplateMatchView View
    {
        get { return view; }
        set { view = value; }
    }

    public void DisplayImage(TemplateMatchView e)
    {
        // Both dimensions start at zero, so nothing is shown until a load has read a non-empty
        // size.
        if (width == 0 || height == 0)
            return;

        View = e;
        View.Header = Path.GetFileNameWithoutExtension(fileName);
        View.InitializeView(data, width, height);
    }

    private string fileName;
    private uint width;
    private uint height;
    private float[] data;

    public bool LoadImageFile(string e)
    {
        fileName = e;

        try
        {
            using (var reader = new BinaryReader(File.Open(e, FileMode.Open)))
            {
                // The first eight bytes are read and discarded; width, height and the pixel floats
                // follow.
                reader.ReadUInt64();
                width = reader.ReadUInt32();
                height = reader.ReadUInt32();
                // For example, 640 by 480 gives 307200 floats read in row order.
                var count = width * height;

                data = new float[count];
                for (var index = 0; index < count; index++)
                    data[index] = reader.ReadSingle();
            }
        }
        catch (Exception ex)
        {
            // Any failure, including a file too short for its stated size, shows the string-table
            // message plus the exception text and returns false.
            MessageService.Show(StringTableLoader.GetString(25258) + ex.Message, "", new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
            return false;
        }

        return true;
    }

    private ICommand closeCommand;
    public ICommand CloseCommand
    {
        // Created once on first access, and it can always execute.
        get { return closeCommand ??= new RelayCommand(ExecuteClose, _ => true); }
    }
    private void OnCompleted()
    {
        // With no subscribers, the null-conditional call does nothing.
        completed?.Invoke();
    }

    private void ExecuteClose(
        object e)
    {
        OnCompleted();
    }
}
