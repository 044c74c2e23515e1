/*
 * Outcome of a validation run: IsSuccess defaults to false and Errors starts as an empty list,
 * ready for adding without a null check.
 */
using System;
using System.Collections.Generic;

namespace Mellano.VSAX3.Contract.Xml.Schema
{
    [Serializable]
    public class VResult : IVResult
    {
        public VResult()
        {
            Errors = new List<Mellano.VSAX3.Contract.Xml.Schema.Schematron.Extensions.IVError>();
        }

        public bool IsSuccess { get; set; }

        public IList<Mellano.VSAX3.Contract.Xml.Schema.Schematron.Extensions.IVError> Errors { get; set; }
    }
}
