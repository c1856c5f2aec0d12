/*
 * Entry subclass that declares no members of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Models
{
    public class CustomEntry : Entry
    {
    }
}
