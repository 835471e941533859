using UnityEngine;
 
using Percent;
using Percent.Badge;
using Percent.Event;
using ZennoVia.EnumList;
