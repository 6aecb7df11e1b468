// SHELL: written by the hardware menu issue (9).
namespace JalveVio.Core.UI
{
    public class GenericModalData
    {
    }
}
