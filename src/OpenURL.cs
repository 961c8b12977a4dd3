/*
 * Opens web pages from UI events: the URL set in the inspector, a fixed invite link, or the game's
 * store page. The store page opens in the Steam overlay when Steam is running, and through
 * Application.OpenURL otherwise.
 */
using Steamworks;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class OpenURL : MonoBehaviour
    {
        [SerializeField] private string url;

        public void OpenPage()
        {
            OpenPage(url);
        }

        public void OpenPage(string a_url)
        {
            Application.OpenURL(a_url);
        }
        public void OpenMainDiscord()
        {
            OpenPage("https://discord.example/invite");
        }

        public void OpenMainSteamPage()
        {
            // Falls back to Application.OpenURL when Steam is not running.
            if (SteamAPI.IsSteamRunning())
            {
                SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/2479320/Pesticide_Not_Required/", EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
            }
            else
            {
                OpenPage("https://store.steampowered.com/app/2479320/Pesticide_Not_Required/");
            }
        }
    }
}
