/*
 * Maps a row that declares only an integer Id.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class TTField
    {
        public int Id { get; set; }
    }
}
