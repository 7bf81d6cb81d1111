/*
 * String extension methods that change word casing. Words are split on whitespace, because Split
 * with an empty separator array splits on white space.
 */
using System;

public static class StringConverter
{
    /// <summary>
    /// Null passes through and one-character strings are uppercased; otherwise each word's first
    /// letter is uppercased and the words are joined without spaces, so "hello big world" becomes
    /// "HelloBigWorld".
    /// </summary>
    public static string ToPascalCase(this string the_string)
    {

        if (the_string == null)
            return the_string;
        if (the_string.Length < 2)
            return the_string.ToUpper();

        string[] words = the_string.Split(
            new char[] { }, StringSplitOptions.RemoveEmptyEntries);
        string result = "";
        foreach (string word in words)
            result +=
                word.Substring(0, 1).ToUpper() +
                word.Substring(1);

        return result;

    }
    /// <summary>
    /// Strings shorter than two characters are returned unchanged; the first word is fully
    /// lowercased and later words only get an uppercase first letter, so "Hello BIG world" becomes
    /// "helloBIGWorld".
    /// </summary>
    public static string ToCamelCase(this string the_string)
    {

        if (the_string == null || the_string.Length < 2)
            return the_string;

        // Split the string into words. (Split oddly enough.)
        string[] words = the_string.Split(
            new char[] { }, StringSplitOptions.RemoveEmptyEntries);

        string result = words[0].ToLower();
        for (int i = 1; i < words.Length; i++)
        {
            result +=
                words[i].Substring(0, 1).ToUpper() +
                words[i].Substring(1);
        }

        return result;
    }
    /// <summary>
    /// Inserts a space before every uppercase letter after the first, so "myValueName" becomes "My
    /// Value Name"; existing spaces are kept, so "A B" becomes "A  B".
    /// </summary>
    public static string ToProperCase(this string the_string)
    {

        if (the_string == null)
            return the_string;
        if (the_string.Length < 2)
            return the_string.ToUpper();

        // Start with the first character.
        string result = the_string.Substring(0, 1).ToUpper();

        // Add the remaining characters.
        for (int i = 1; i < the_string.Length; i++)
        {
            if (char.IsUpper(the_string[i]))
                result += " ";
            result += the_string[i].ToString();
        }

        return result;

    }
}
