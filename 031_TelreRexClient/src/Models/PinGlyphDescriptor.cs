/*
 * Two data-contract pin glyph descriptors that pass their marker to the shared base and differ
 * only in ViewModelType, which names InPinViewModel or OutPinViewModel respectively.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

using TelreRex.Client.ViewModels;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    [DataContract(Namespace = "")]
    public class InPinGlyphDescriptor : PinGlyphDescriptor
    {
        public InPinGlyphDescriptor(Marker marker)
            : base(marker) { }

        public override Type ViewModelType
        {
            get => typeof(InPinViewModel);
        }
    }

    [DataContract(Namespace = "")]
    public class OutPinGlyphDescriptor : PinGlyphDescriptor
    {
        public OutPinGlyphDescriptor(Marker marker)
            : base(marker) { }

        public override Type ViewModelType
        {
            get => typeof(OutPinViewModel);
        }
    }
}
