namespace SolreTec.Common.Device
{
    public enum ECustomInputCode
    {
        FirstButton,
        SecondButton,
        DoubleButton,
        ScrollMoveUp,
        ScrollMoveDown,
        Button,
        Submit,
        // the risk game's names of the scroll controls
        VerticalUp = ScrollMoveUp,
        VerticalDown = ScrollMoveDown
    }
}
