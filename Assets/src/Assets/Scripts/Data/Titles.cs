/*
 * Header title strings; None has no initializer, so its value is null.
 */
using UnityEngine;

namespace Assets.Scripts.Data
{
    public static class Titles
    {
        public static readonly string None;
        public static readonly string Instruments = "ИНСТРУМЕНТЫ";
        public static readonly string Surgeries = "ОПЕРАЦИИ";
    }
}
