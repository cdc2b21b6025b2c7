/*
 * A map pin extended with an id, a url, a status string, a list of shape points, a bounding box
 * and a flag marking the home pin.
 */
using System.Collections.Generic;
using DALSALIN.Mobile.Models;
using Xamarin.Forms.Maps;

namespace DALSALIN.Mobile.Controls
{
    public class CustomPin : Pin
    {
        public string Id { get; set; }
        public string Url { get; set; }
        public string Status { get; set; }
        public List<Point> Points { get; set; }
        public BoundingBox BoundingBox { get; set; }
        public bool IsHomePin { get; set; }
    }
}
