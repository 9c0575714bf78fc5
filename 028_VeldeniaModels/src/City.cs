/*
 * Maps a city: an integer Id and the CityName text.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class City
    {
        public int Id { get; set; }
        public string CityName { get; set; }
    }
}
