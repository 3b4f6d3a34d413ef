using System;
using System.Collections.Generic;
using System.IO;

namespace UserMessage
{
   internal class IniFile
   {
      // Contains all Categories readed from the file
      private List<Pair<string, List<Pair<string, string>>>> Categories;

      // The filename to work with
      private string FileName;

      // Constructor
      public IniFile(string FileName)
      {
         this.FileName = FileName;
         Categories = new List<Pair<string, List<Pair<string, string>>>>();
      }

      // Read the file
      public bool Read()
      {
         try
         {
            // A missing file returns false without throwing, so callers cannot tell a missing file
            // from a parse error.
            FileInfo fi = new FileInfo(FileName);
            if (!fi.Exists)
               return false;

            // The reader is closed only on the success path; if a later step throws, the catch
            // returns false and leaves the stream open.
            StreamReader sr = fi.OpenText();

            string CurrentCategory = "";
            List<Pair<string, string>> CurrentKeyValuePairs = new List<Pair<string, string>>();
            while (!sr.EndOfStream)
            {
               // Text after the first ';' is dropped, so a value cannot contain a ';'. For example
               // "a=b;c" gives the value "b".
               string LineInFile = sr.ReadLine();

               // Remove comment
               if (LineInFile.IndexOf(';') >= 0)
                  LineInFile = LineInFile.Substring(0, LineInFile.IndexOf(';')).Trim();
               else
                  LineInFile = LineInFile.Trim();

               // Line too short
               if (LineInFile.Length < 2)
                  continue;

               // If this is a Category
               if (LineInFile[0] == '[' && LineInFile[LineInFile.Length - 1] == ']')
               {
                  // Save the previous category
                  AddCategory(CurrentCategory, CurrentKeyValuePairs);

                  // Create a new category
                  CurrentCategory = LineInFile.Substring(1, LineInFile.Length - 2);
                  // A header line has no '=' in normal files, so the key test below skips it, but
                  // a header like "[a=b]" is also stored as the key "[a".
                  CurrentKeyValuePairs = new List<Pair<string, string>>();
               }

               // If this is a Key and Value
               if (LineInFile.IndexOf('=') > 0)
               {
                  // An '=' in the first position fails the "> 0" test, so lines with an empty key
                  // are ignored.
                  string Key = LineInFile.Substring(0, LineInFile.IndexOf('=')).Trim();
                  string Value = "";
                  // "key=" keeps the value as an empty string, not null, so Find can tell a blank
                  // value from a missing key.
                  if (LineInFile.IndexOf('=') < LineInFile.Length - 1)
                    Value = LineInFile.Substring(LineInFile.IndexOf('=') + 1).Trim();
                  // Duplicate keys are all kept in file order, and Find returns the first one.
                  CurrentKeyValuePairs.Add(new Pair<string, string>(Key, Value));
               }
            }

            // Save the last category
            AddCategory(CurrentCategory, CurrentKeyValuePairs);
            
            sr.Close();
            return true;
         }
         catch
         {
            // Any IO or parse error is swallowed; categories added before the failure stay in the
            // list.
            return false;
         }
      }

      // Add a Category
      private void AddCategory(string Category, List<Pair<string, string>> KeyValuePairs)
      {
         // Pairs that come before the first header belong to the unnamed category and are
         // discarded.
         if ("" != Category)
         {
            // Duplicate category names become separate entries, and Find returns only the first
            // one.
            Categories.Add(new Pair<string, List<Pair<string, string>>>(Category, KeyValuePairs));
         }
      }

      // Find all values in a category
      public List<Pair<string, string>> Find(string Category)
      {
         return Find(Category, false);
      }
      /// <summary>
      /// If nothing matches, a new empty list is returned instead of null, so callers can loop over
      /// the result without checking.
      /// </summary>
      public List<Pair<string, string>> Find(string Category, bool CaseSensitive)
      {
         // Convert entry string to lower case if not case sensitive
         if (!CaseSensitive)
            Category = Category.ToLower();

         // Search each category
         foreach (Pair<string, List<Pair<string, string>>> CurrentCategory in Categories)
         {
            // If we find the category
            if (CaseSensitive)
            {
               if (CurrentCategory.First == Category)
                  return CurrentCategory.Second;
            }
            else
            {
               // ToLower uses the current culture, so a case-insensitive match can vary by system
               // locale.
               if (CurrentCategory.First.ToLower() == Category)
                  return CurrentCategory.Second;
            }
         }

         // Ok we didn't find the category. Return an empty pair array.
         return new List<Pair<string, string>>();
      }

      // Find a value in a category
      public string Find(string Category, string Key)
      {
         return Find(Category, Key, false);
      }
      /// <summary>
      /// Returns null when either the category or the key is missing, and returns "" when the key
      /// exists with no value.
      /// </summary>
      public string Find(string Category, string Key, bool CaseSensitive)
      {
         // Convert entry string to lower case if not case sensitive
         if (!CaseSensitive)
            Key = Key.ToLower();

         // Search the category
         List<Pair<string, string>> CurrentCategory = Find(Category, CaseSensitive);

         // Search each key and value
         foreach (Pair<string, string> CurrentKeyValue in CurrentCategory)
         {
            // If we find the key
            if (CaseSensitive)
            {
               if (CurrentKeyValue.First == Key)
                  return CurrentKeyValue.Second;
            }
            else
            {
               if (CurrentKeyValue.First.ToLower() == Key)
                  return CurrentKeyValue.Second;
            }
         }

         // Ok we didn't find anything. Return null.
         return null;
      }

      // Retrieve all categories
      public List<Pair<string, List<Pair<string, string>>>> GetAll()
      {
         // Returns the internal list itself, so any change a caller makes alters this instance's
         // data.
         return Categories;
      }
   }
}
