/*
 * Tests for two pieces of stall state. GameRating keeps each stall's experience, played times,
 * star rating and guest count apart, reached through its singleton. Recipe compares and counts
 * dishes. The rating tests expect to start from a stall with no experience and no plays. They
 * check the star thresholds, the experience cap, and the guest-count table.
 */
using Xunit;

public class RatingTests : GameTest
{
    /// <summary>
    /// Read from the singleton on every use, so all calls in a test share one GameRating.
    /// </summary>
    private static GameRating Rating => Singleton<GameRating>.Instance;

    [Fact]
    public void ARoundAddsExperienceAndPlayAndMoreGuestsComeNextTime()
    {
        // A stall never played has no stars and 4 guests per round.
        Assert.Equal(0, Rating.QueryRating(PageNumber.P001));
        Assert.Equal(4, Rating.QueryMaxGuest(PageNumber.P001));

        // EvaluatePanel at the end of a round: the hearts become experience, then the round is counted.
        Assert.Equal(3, Rating.AddExperience(PageNumber.P001, 3));
        // Returns the new count of rounds played.
        Assert.Equal(1, Rating.AddPlayedTimes(PageNumber.P001));

        Assert.Equal(3, Rating.QueryCurrentExperience(PageNumber.P001));
        Assert.Equal(5, Rating.QueryMaxGuest(PageNumber.P001));
        // P002 is untouched by P001's round: each page keeps its own values.
        Assert.Equal(0, Rating.QueryCurrentExperience(PageNumber.P002));
        Assert.Equal(4, Rating.QueryMaxGuest(PageNumber.P002));
    }

    [Fact]
    public void StarsComeAtAFifthAndAtMoreThanHalfAndExperienceStopsAtTheStallsMaximum()
    {
        // P001 holds 80 experience: 1 star from 16 (0.2), 2 from 44 (0.55), 3 at 80.
        Rating.AddExperience(PageNumber.P001, 15);
        // 15 is below the first threshold of 16 (a fifth of 80), so there is still no star.
        Assert.Equal(0, Rating.QueryRating(PageNumber.P001));
        Rating.AddExperience(PageNumber.P001, 1);
        Assert.Equal(1, Rating.QueryRating(PageNumber.P001));
        Rating.AddExperience(PageNumber.P001, 28);
        // 16 + 28 = 44, the second threshold (0.55 of 80).
        Assert.Equal(2, Rating.QueryRating(PageNumber.P001));

        // 44 + 100 is capped at P001's maximum of 80; the return value is the stored total.
        Assert.Equal(80, Rating.AddExperience(PageNumber.P001, 100));
        Assert.Equal(3, Rating.QueryRating(PageNumber.P001));
        // P009's maximum is 70, and the full amount also gives 3 stars.
        Assert.Equal(70, Rating.AddExperience(PageNumber.P009, 100));
        Assert.Equal(3, Rating.QueryRating(PageNumber.P009));
    }

    [Fact]
    public void GuestsPerRoundFollowTheTimesPlayedAndStayAtTheLastRow()
    {
        // PeopleCountTemplate: the first row whose PlayTimes is not below the times played; past the table, the last row.
        int[] expected = { 4, 5, 6, 6, 7 };
        // Played 0 to 4 times, the guest counts are 4, 5, 6, 6 and 7.
        for (int times = 0; times < expected.Length; times++)
        {
            Assert.Equal(expected[times], Rating.QueryMaxGuest(PageNumber.P004));
            Rating.AddPlayedTimes(PageNumber.P004);
        }
        while (Rating.QueryPlayedTimes(PageNumber.P004) < 34)
        {
            Rating.AddPlayedTimes(PageNumber.P004);
        }
        // At 34 plays the count reaches 15, and one more play keeps it at 15, the last row.
        Assert.Equal(15, Rating.QueryMaxGuest(PageNumber.P004));
        Rating.AddPlayedTimes(PageNumber.P004);
        Assert.Equal(15, Rating.QueryMaxGuest(PageNumber.P004));
    }
}

public class RecipeTests : GameTest
{
    // A burger order as P001Scene writes it: up to two foods, one sauce, the bread.
    private static Recipe Order()
    {
        Recipe order = new Recipe();
        order.Add("food002", 1);
        order.Add("sauce001", 1);
        order.Add("bread002", 1);
        return order;
    }

    [Fact]
    public void AGuestTakesTheDishThatHoldsTheOrderInAnyOrder()
    {
        // The same ingredients added in another order still equal the order.
        Recipe dish = new Recipe();
        dish.Add("bread002");
        dish.Add("food002");
        dish.Add("sauce001");

        // Guest.EatFood: mRecipe == recipe.
        Assert.True(Order() == dish);
        // Comparing with null gives false rather than an exception.
        Assert.False(null == dish);   // a guest whose order has gone (Guest.HideRecipeTips)
        Assert.True(dish != null);
    }

    [Fact]
    public void CountsMissingAndExtraIngredientsSpoilTheDish()
    {
        Recipe dish = Order();
        dish.Add("food002");
        // A second food002 makes the counts differ, so the dish is no longer the order.
        Assert.True(Order() != dish);

        dish.Remove("food002");
        Assert.True(Order() == dish);

        dish.Add("food005");
        Assert.True(Order() != dish);
        // Removing 3 from a count of 1, or removing a key that is absent, still leaves the dish
        // equal to the order.
        dish.Remove("food005", 3);
        dish.Remove("nothing");
        Assert.True(Order() == dish);

        dish.Remove("sauce001");
        dish.Add("sauce003");
        Assert.True(Order() != dish);

        // Once cleared, the dish equals a new empty recipe.
        dish.Clear();
        Assert.True(new Recipe() == dish);
    }

    [Fact]
    public void QuantityByPrefixAddsTheCountsOfEveryMatchingKey()
    {
        Recipe dish = Order();
        dish.Add("food001", 2);

        // food002 (1) + food001 (2) gives 3.
        Assert.Equal(3, dish.QueryTypeQuantity("food"));
        Assert.Equal(1, dish.QueryTypeQuantity("sauce"));
        // No key starts with "cream", so the count is 0.
        Assert.Equal(0, dish.QueryTypeQuantity("cream"));

        // P002: the hot dog's sauce bottles, counted by "breadSauce00".
        dish.Add("breadSauce001");
        dish.Add("breadSauce002");
        Assert.Equal(2, dish.QueryTypeQuantity("breadSauce00"));
    }
}
