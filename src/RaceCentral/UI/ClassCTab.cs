using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RaceCentral.Azure.Models;
using Bellaria.Azure;
using Bellaria.Extensions;

namespace RaceCentral.UI
{
    /// <summary>
    /// Bu menü, ekranda Championship Tab C menüsünü göstermek için kullanılır.
    /// </summary>
    public class ClassCTab : BaseMenu
    {

    }
}
