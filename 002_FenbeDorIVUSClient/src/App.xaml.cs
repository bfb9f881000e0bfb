/*
 * Declares the WPF application class, which adds no members of its own.
 */
using System.Windows;

namespace FenbeDor.IVUS.Client
{
    public class App : Application
    {
    }
}
