namespace ZenvoDor
{
  #if WINDOWS || XBOX

    static class Program
    {        
        static void Main(string[] args)
        {
            using (ZenvoDor game = new ZenvoDor())
            {
                game.Run();
            }
        }
    }
#endif
}
