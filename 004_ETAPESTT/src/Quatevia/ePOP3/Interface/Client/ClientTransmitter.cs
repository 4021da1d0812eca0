using System;

namespace Quatevia.ePOP3.Interface.Client
{
    public static class ClientTransmitter
    {
        public static void TransmitBasket(Basket oBasket, EPOPClientConfiguration oConfiguration) { throw new NotImplementedException("issue 7: export et envoi"); }
    }
}
