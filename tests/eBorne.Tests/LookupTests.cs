/*
 * Scans codes into the running program and checks what the main window shows: articles with price,
 * stock, promotion, photo and extra text, loyalty cards, and the not-found screens. Each test
 * first unlocks the program through Kiosk. It then waits, on the window's thread, for the labels
 * or the private typeWindow screen to reach the expected state. Several tests also wait for the
 * screen to go back home on its own, with no input.
 */
using System.Windows.Forms;
using Xunit;

namespace eBorne.Tests
{
    public class LookupTests
    {
        /// <summary>
        /// typeWindow is private, so it is read by reflection on the window's thread.
        /// </summary>
        static WindowType Screen(Kiosk kiosk)
        {
            return kiosk.Ui(() => Kiosk.Field<WindowType>(kiosk.Main, "typeWindow"));
        }

        [Fact]
        public void AnArticleShowsItsPriceStockAndInfoThenHomeReturns()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                kiosk.Scan("EAN13 4006381333931");
                kiosk.WaitFor(() => kiosk.Text("refLabel") == "4006381333931", "the article");

                Assert.Equal("CAHIER A4 96 PAGES", kiosk.Text("desiLabel"));
                Assert.Equal("2.40 € TTC", kiosk.Text("prixLabel"));
                Assert.Equal("", kiosk.Text("prixOriLabel"));
                // With no price per kilo, the stock alone fills prixKgLabel.
                Assert.Equal("25 en stock", kiosk.Text("prixKgLabel"));
                Assert.Equal("PAPIER RECYCLE", kiosk.Text("promoLabel"));
                Assert.Equal(WindowType.Article, Screen(kiosk));

                // Nothing is pressed, so the article screen must time out and return home by
                // itself. The wait allows 12 s instead of the default 10 s.
                kiosk.WaitFor(() => Screen(kiosk) == WindowType.Accueil, "the home screen", 12000);
            }
        }

        [Fact]
        public void ADiscountedArticleShowsItsOldPricePromotionAndRecomputedUnitPrice()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                kiosk.Scan("EAN13 2000000000015");
                kiosk.WaitFor(() => kiosk.Text("refLabel") == "2000000000015", "the article");

                // The price per kilo follows the discounted price: 5.98 is 2 × 2.99, where the old
                // 3.75 would give 7.50.
                Assert.Equal("2.99 € TTC", kiosk.Text("prixLabel"));
                Assert.Equal("au lieu de 3.75 € TTC", kiosk.Text("prixOriLabel"));
                Assert.Equal("5.98 € TTC/kg - 40 en stock", kiosk.Text("prixKgLabel"));
                Assert.Equal("PROMO FRUITS", kiosk.Text("promoLabel"));
            }
        }

        [Fact]
        public void EanCodesFindArticlesStoredWithOrWithoutTheirCheckDigit()
        {
            // With Stock=0, no stock is shown, which leaves prixKgLabel empty after each article.
            using (Kiosk kiosk = new Kiosk("Stock=0"))
            {
                kiosk.Unlock();
                // Each pair is a scan and the reference shown. EAN13 3017620422003 finds
                // "301762042200", stored without its check digit. EAN8 40170725 is stored whole,
                // and EAN8 96385074 finds "9638507".
                foreach (var scan in new[] { new[] { "EAN13 3017620422003", "301762042200" }, new[] { "EAN8 40170725", "40170725" },
                                             new[] { "EAN8 96385074", "9638507" } })
                {
                    kiosk.Scan(scan[0]);
                    kiosk.WaitFor(() => kiosk.Text("refLabel") == scan[1], "the article of " + scan[0]);
                }
                Assert.Equal("", kiosk.Text("prixKgLabel"));
            }
        }

        [Fact]
        public void HiddenUnknownAndGroupedArticles()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                // Without a type, the scan reaches the program as NONE, and this code leads to the
                // article whose designation is shown.
                kiosk.Scan("3760000000055");
                kiosk.WaitFor(() => kiosk.Text("desiLabel") == "CAHIER A4 96 PAGES", "the article the designation names");

                kiosk.Scan("3760000000048");
                kiosk.WaitFor(() => Screen(kiosk) == WindowType.ArticleNonTrouve, "the hidden article refused");
                Assert.Equal(Translate.ArticleNotFound, kiosk.Text("accueilLabel"));

                // Waits for the home screen so that the next scan is not taken while the refusal
                // still shows.
                kiosk.WaitFor(() => Screen(kiosk) == WindowType.Accueil, "the home screen");
                kiosk.Scan("EAN13 3760000009997");
                kiosk.WaitFor(() => Screen(kiosk) == WindowType.ArticleNonTrouve, "the unknown article");
            }
        }

        [Fact]
        public void TheArticlesPhotoArrives()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                kiosk.Scan("EAN13 3760000000024");

                // The photo arrives after the article screen, so both are waited for together.
                kiosk.WaitFor(() => Screen(kiosk) == WindowType.Article && Kiosk.Field<PictureBox>(kiosk.Main, "picture").Image != null, "the photo");
            }
        }

        [Fact]
        public void TheExtraTextOpensAndCloses()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                kiosk.Scan("EAN13 3760000000031");
                kiosk.WaitFor(() => kiosk.Shows("infoButton"), "the info button");
                Assert.Equal("ACIER INOXYDABLE\r\n6 TASSES\r\nGARANTIE 2 ANS\r\n\r\n", kiosk.Text("infoLabel"));

                kiosk.Click(Kiosk.Field<Control>(kiosk.Main, "infoButton"));
                Assert.Equal(WindowType.Info, Screen(kiosk));
                Assert.True(kiosk.Shows("infoLabel"));

                // A press and release of Up takes the info screen back to the article, while Down
                // alone opens it again.
                kiosk.Key("OnKeyDown", Keys.Up);
                kiosk.Key("OnKeyUp", Keys.Up);
                Assert.Equal(WindowType.Article, Screen(kiosk));

                kiosk.Key("OnKeyDown", Keys.Down);
                Assert.Equal(WindowType.Info, Screen(kiosk));
                kiosk.Click(Kiosk.Field<Control>(kiosk.Main, "closeInfoButton"));
                Assert.Equal(WindowType.Article, Screen(kiosk));
                // Closing the extra text brings back the button that opens it.
                Assert.True(kiosk.Shows("infoButton"));
            }
        }

        [Fact]
        public void ALoyaltyCardShowsItsBalanceAndAnUnknownOneIsNotFound()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                kiosk.Scan("EAN13 2900000012349");
                kiosk.WaitFor(() => Screen(kiosk) == WindowType.Client, "the card");

                Assert.Equal("Bonjour\r\nMARTIN JEANNE\r\n\r\nVotre carte contient", kiosk.Text("desiLabel"));
                Assert.Equal("150 points", kiosk.Text("prixLabel"));
                // A card screen returns home sooner, within 7 s.
                kiosk.WaitFor(() => Screen(kiosk) == WindowType.Accueil, "the home screen", 7000);

                // A card code with no match gives the card-not-found screen, not the article one.
                kiosk.Scan("EAN13 2900000999992");
                kiosk.WaitFor(() => Screen(kiosk) == WindowType.ClientNonTrouve, "the unknown card");
                Assert.Equal(Translate.CardNotFound, kiosk.Text("accueilLabel"));
            }
        }
    }
}
