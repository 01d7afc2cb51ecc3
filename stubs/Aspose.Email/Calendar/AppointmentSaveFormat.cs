// Stand-in for Aspose.Email's AppointmentSaveFormat.
namespace Aspose.Email.Calendar
{
    public enum AppointmentSaveFormat
    {
        Ics
    }
}
