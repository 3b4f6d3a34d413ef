namespace UserMessage
{
   // Two values kept together, as IniFile stores its categories and key/value pairs
   internal class Pair<TFirst, TSecond>
   {
      public TFirst First;
      public TSecond Second;

      // Constructor
      public Pair(TFirst First, TSecond Second)
      {
         this.First = First;
         this.Second = Second;
      }
   }
}
