// SHELL: written by the serial drivers issue (8).
namespace BotTangoSerial
{
    public class SerialController
    {
    }
}
