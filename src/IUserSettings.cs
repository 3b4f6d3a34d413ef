/*
 * Contract for reading and storing the user's brand, language id and last expiration-warning date.
 */
using System;

namespace UserMessage
{
    internal interface IUserSettings
    {
        void SetBrand(UserMessageBrand brand);
        void SetLanguageId(int languageId);
        int GetLanguageId();
        DateTime? GetExpirationWarningDate();
        void SetExpirationWarningToTodaysDate();
        UserMessageBrand GetBrand();
    }
}
