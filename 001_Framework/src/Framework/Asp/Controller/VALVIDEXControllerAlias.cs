/*
 * Keeps the old VALVIDEXController name usable; it adds nothing to ValvidexController.
 */
namespace Framework.Asp.Controller
{
    using System;

    [Obsolete("Utiliser ValvidexController")]
    public class VALVIDEXController : ValvidexController
    {
    }
}
