/*
 * Lists paired New and Add actions for contact, calander and eml items, numbered from zero.
 */
namespace TgzToPstConvertor
{
    enum MessageType
    {
        contact_New = 000,
        contact_Add,
        calander_New,
        calander_Add,
        eml_New,
        eml_Add       
    }
}
