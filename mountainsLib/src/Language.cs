/*
 * Language codes run without gaps from 0 to 10, bounded by kLangFirst and kLangLast.
 * kDefaultLanguage equals kLangEnglish, so ToString on 1 may give either name.
 */
namespace mountainsLib
{
    public enum Language
    {
        kDefaultLanguage = 1,
        kLangBrazilianPortuguese = 9,
        kLangEnglish = 1,
        /// <summary>
        /// At -1 this lies outside the kLangFirst to kLangLast range, so a loop over that range
        /// never reaches it.
        /// </summary>
        kLangEnglishInRC = -1,
        kLangFrench = 0,
        kLangFirst = 0,
        kLangGerman = 2,
        kLangItalian = 3,
        kLangJapanese = 5,
        kLangKorean = 8,
        kLangLast = 10,
        kLangMandarinChinese = 6,
        kLangPolish = 7,
        kLangRussian = 10,
        kLangSpanish = 4
    }
}
