/*
 * Stands in for the Steam facade by reporting itself uninitialized and returning a fixed player
 * name. It still requests a real auth session ticket from Steamworks and encodes it as lowercase
 * hex.
 */
using Evlemex.OpenCoop.Services;
using System;
using System.Text;
using Steamworks;

namespace Evlemex.OpenCoop
{
    public sealed class FakeSteamSDKFacade : SteamSDKBaseFacade
    {
        /// <summary>
        /// Kept so that CancelTicket cancels the most recently issued ticket.
        /// </summary>
        private HAuthTicket hTicket;
        public override bool IsInitialized() => false;
        public override string GetPlayerName() => "PlayerName";

        public override string GetAuthTicket()
        {
            byte[] ticket = new byte[1024];
            hTicket = SteamUser.GetAuthSessionTicket(ticket, ticket.Length, out uint nTicket);
            // The 1024-byte buffer is trimmed to the ticket's actual length, then each byte
            // becomes two hex digits, e.g. 0x0A,0xFF gives 0aff.
            Array.Resize(ref ticket, (int)nTicket);

            StringBuilder ticketString = new StringBuilder();

            foreach (byte b in ticket)
            {
                ticketString.AppendFormat("{0:x2}", b);
            }
            return ticketString.ToString();
        }

        public override void CancelTicket()
        {
            SteamUser.CancelAuthTicket(hTicket);
        }
    }

}
