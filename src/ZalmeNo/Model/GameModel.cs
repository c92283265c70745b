/*
 * DynamicModel subclass that adds nothing and passes its values straight to the base.
 */
using System.Collections.Generic;

namespace ZalmeNo.Model
{
    public class GameModel : DynamicModel
    {
        public GameModel(Dictionary<string, object> values) : base(values)
        {
        }
    }
}
