namespace MobileTime.Tests;
