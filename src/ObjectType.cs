namespace ZenvoDor
{
    /// <summary>
    /// Object is the default (zero) value. DrawChaos draws no model for it.
    /// </summary>
    enum ObjectType { Object = 0, BeerCan, BiB, BeerBottle, PizzaBox }; //All different objects
}
